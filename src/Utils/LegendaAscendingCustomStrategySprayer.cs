/*
 * Builds a fixed color legend that splits a value span into equal ascending bands and answers
 * color and paint lookups by band. The constructor checks the span and fills two parallel lists,
 * legendas for lookups and ranges for drawing, with the same bands in the same order. Lookups take
 * the absolute value, so a negative input shares the band of its magnitude.
 */
using System.Collections.ObjectModel;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Validation;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;

public partial class LegendaAscendingCustomStrategySprayer : LegendWithPaint
{
    private readonly Color endColor;
    private readonly float endData;
    private readonly float paintSize;
    private readonly bool fill;
    private int levels;
    private Color iniColor;
    private float iniData;
    private Collection<Legenda> legendas = [];
    private List<ColorRange> ranges = [];

    public LegendaAscendingCustomStrategySprayer(Color iniColor, Color endColor, float iniData, float endData, float paintSize, int levels, bool fill = true)
    {
        Verify.Operation(iniData < endData, "Initial value should be greater than the end value");
        this.iniColor = iniColor;
        this.endColor = endColor;
        this.iniData = iniData;
        this.endData = endData;
        this.paintSize = paintSize;
        this.levels = levels;
        this.fill = fill;
        CreateDataAscendingColorLegend();
    }

    public Color GetColor(float value)
    {
        // Bands are ascending, so the first legend whose MaxValue exceeds the value is its band.
        // With 0 to 100 in 4 levels, -30 becomes 30 and falls in the second band (25 to 50).
        // Values at or above endData fall back to the last band. If levels was zero or less, no
        // band exists and Last() throws.
        value = Math.Abs(value);

        foreach (Legenda legenda in this.legendas)
        {
            if (value < legenda.MaxValue)
            {
                return legenda.Color;
            }
        }

        return this.legendas.Last().Color;
    }

    public Paint GetPaint(float value)
    {
        value = Math.Abs(value);
        foreach (Legenda legenda in this.legendas)
        {
            if (value < legenda.MaxValue)
            {
                return new Paint(this.paintSize, legenda.Color, this.fill);
            }
        }

        // Unlike GetColor, a value at or above endData gets a transparent paint instead of the
        // last band's color.
        return new Paint(this.paintSize, Colors.Transparent, this.fill);
    }

    public Collection<Legenda> GetLegendas() => this.legendas;

    /// <summary>
    /// Splits iniData..endData into `levels` equal bands, in ascending order. The first band takes
    /// iniColor, the last endColor, and the ones between blend the two evenly.
    /// </summary>
    private void CreateDataAscendingColorLegend()
    {
        float passo = (this.endData - this.iniData) / this.levels;
        for (int i = 0; i < this.levels; i++)
        {
            // The weight runs from 0 to 1 across the bands: 4 levels give 0, 1/3, 2/3 and 1. A
            // single level uses 0 to avoid dividing by zero, so it takes iniColor.
            float peso = this.levels == 1 ? 0f : i / (float)(this.levels - 1);
            var cor = new Color(
                Misturar(this.iniColor.A, this.endColor.A, peso),
                Misturar(this.iniColor.R, this.endColor.R, peso),
                Misturar(this.iniColor.G, this.endColor.G, peso),
                Misturar(this.iniColor.B, this.endColor.B, peso));
            float minimo = this.iniData + (i * passo);
            // The last band ends exactly at endData instead of at minimo + passo, so float
            // rounding cannot leave a gap just below endData.
            float maximo = i == this.levels - 1 ? this.endData : minimo + passo;
            this.legendas.Add(new Legenda(cor, minimo, maximo));
            this.ranges.Add(new ColorRange(cor, new Paint(this.paintSize, cor, this.fill), minimo, maximo));
        }
    }

    /// <summary>
    /// Blends each channel linearly and rounds with Math.Round's default to-even rule: blending 0
    /// to 255 at 0.5 gives 127.5, which becomes 128.
    /// </summary>
    private static byte Misturar(byte inicio, byte fim, float peso) => (byte)Math.Round(inicio + ((fim - inicio) * peso));

    public IEnumerable<ColorRange> GetRanges() => this.ranges.ToEnumerable();
}
