// Stand-in for the host terminal's map legends (fixed colour, colour steps over a range); not this project's code.
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Mathematics.Model.Drawing
{
    public readonly partial record struct Paint
    {
        /// <summary>A paint for alarm points (<paramref name="apontamento"/> fills them).</summary>
        public Paint(float size, Color color, bool apontamento, int camada = 0) : this(size, color, apontamento) { }
    }
}

namespace Solribex.Mathematics.Model.Legends
{
    /// <summary>One colour and paint for every value.</summary>
    public partial class LegendaFixa(Color color, Paint paint) : LegendWithPaint
    {
        public Color GetColor(float value) => color;

        public Paint GetPaint(float value) => paint;

        public IEnumerable<ColorRange> GetRanges() => [new ColorRange(color, paint, float.MinValue, float.MaxValue)];
    }

    /// <summary>The range from <paramref name="min"/> to <paramref name="max"/> split into equal steps, one colour each.</summary>
    public partial class LegendaCustomColorStrategy(Color[] colors, float min, float max, float paintSize = 1, bool fill = true) : LegendWithPaint
    {
        private float Passo => (max - min) / colors.Length;

        public Color GetColor(float value) => colors[Math.Clamp((int)((value - min) / Passo), 0, colors.Length - 1)];

        public Paint GetPaint(float value) => new(paintSize, GetColor(value), fill);

        public IEnumerable<ColorRange> GetRanges() =>
            colors.Select((c, i) => new ColorRange(c, new Paint(paintSize, c, fill), min + i * Passo, min + (i + 1) * Passo));
    }
}
