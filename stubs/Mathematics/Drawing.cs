// Stand-in for the host terminal's mathematics library (drawing, legends, dimensions); not this project's code.
namespace Solribex.Mathematics.Model.Drawing
{
    public readonly record struct Color(byte A, byte R, byte G, byte B);

    public static class Colors
    {
        public static readonly Color Transparent = new(0, 0, 0, 0);
        public static readonly Color Red = new(255, 255, 0, 0);
        public static readonly Color Yellow = new(255, 255, 255, 0);
        public static readonly Color Green = new(255, 0, 128, 0);
        public static readonly Color Blue = new(255, 0, 0, 255);
    }

    /// <summary>How a shape is painted: line size, colour, filled or not.</summary>
    public readonly partial record struct Paint(float Size, Color Color, bool Fill = true);

    /// <summary>A legend that gives each value a colour and a paint.</summary>
    public interface LegendWithPaint
    {
        Color GetColor(float value);

        Paint GetPaint(float value);

        IEnumerable<Legends.ColorRange> GetRanges();
    }
}

namespace Solribex.Mathematics.Model.Legends
{
    using Solribex.Mathematics.Model.Drawing;

    /// <summary>One band of a legend: values below <see cref="MaxValue"/> take <see cref="Color"/>.</summary>
    public record Legenda(Color Color, float MinValue, float MaxValue);

    /// <summary>A colour over a value range, as a legend lists it.</summary>
    public record ColorRange(Color Color, Paint Paint, float Min, float Max);

    public static class LegendExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> items) => items;
    }
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Legendas
{
    /// <summary>Orders value ranges by their lower bound, then their upper bound.</summary>
    public class RangeComparer : IComparer<(float min, float max)>
    {
        public int Compare((float min, float max) x, (float min, float max) y)
        {
            var min = x.min.CompareTo(y.min);
            return min != 0 ? min : x.max.CompareTo(y.max);
        }
    }
}

namespace Solribex.Mathematics.Model.Dimensions.Length
{
    public readonly record struct Metre(double Value);
}
