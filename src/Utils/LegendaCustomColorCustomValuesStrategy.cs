/*
 * Maps values to colors using bands built symmetrically around zero from a list of thresholds.
 * BuildRanges turns each threshold into a pair of mirrored ranges in a sorted list.
 * InitializeColorRanges then copies that list into drawable ranges. GetColor scans the sorted list
 * for the first range that contains the value.
 */
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Legendas;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;

public class LegendaCustomColorCustomValuesStrategy : LegendWithPaint
{
    private readonly SortedList<(float min, float max), Color> colorRanges;
    private readonly Color colorDefault;
    private List<ColorRange> ranges = [];

    public LegendaCustomColorCustomValuesStrategy(Color colorDefault, IEnumerable<(float index, Color color)> value)
    {
        colorRanges = new SortedList<(float min, float max), Color>(new RangeComparer());
        this.colorDefault = colorDefault;

        BuildRanges(value);
        InitializeColorRanges();
    }

    public Color GetColor(float value)
    {
        foreach (var range in colorRanges)
        {
            // Bounds are inclusive, so a value on a boundary shared by two ranges takes the color
            // of whichever range comes first in the comparer's order.
            if (value >= range.Key.min && value <= range.Key.max)
            {
                return range.Value;
            }
        }

        return colorDefault;
    }

    public Paint GetPaint(float value)
    {
        var color = GetColor(value);
        return new Paint(0f, color, true);
    }

    public IEnumerable<ColorRange> GetRanges() => this.ranges;

    private void BuildRanges(IEnumerable<(float index, Color color)> values)
    {
        // Once sorted in descending order, each threshold covers the band up to the previous,
        // larger one. Thresholds 10 (A) and 5 (B) give A at or beyond ±10, and B from 5 to 10 and
        // from -10 to -5. Values between -5 and 5 match nothing and get colorDefault.
        var ordered = values.OrderByDescending(p => p.index).ToList();

        if (ordered.Count == 0)
        {
            // With no thresholds, only this red catch-all goes into ranges. colorRanges stays
            // empty, so GetColor returns colorDefault for every value.
            ranges.Add(new ColorRange(Colors.Red,
                new Paint(0f, Colors.Red, true),
                float.MinValue,
                float.MaxValue));

            return;
        }

        for (int i = 0; i < ordered.Count; i++)
        {
            var (index, color) = ordered[i];

            if (i == 0)
            {
                AddToColorRanges((float.MinValue, -index), color);
                AddToColorRanges((index, float.MaxValue), color);
            }
            else
            {
                float prevValue = ordered[i - 1].index;
                AddToColorRanges((-prevValue, -index), color);
                AddToColorRanges((index, prevValue), color);
            }
        }
    }

    /// <summary>
    /// A range the comparer treats as already present is skipped silently, and its first color is
    /// kept.
    /// </summary>
    private void AddToColorRanges((float min, float max) range, Color color) => _ = this.colorRanges.TryAdd(range, color);

    private void InitializeColorRanges()
    {
        foreach (var colorRange in colorRanges)
        {
            ranges.Add(new ColorRange(colorRange.Value,
                new Paint(0f, colorRange.Value, true),
                colorRange.Key.min,
                 colorRange.Key.max));
        }
    }
}
