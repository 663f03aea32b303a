// Stand-in for the host terminal's calibration test and speed simulation screens, file dialog and shapefile reader; not this project's code.
using NetTopologySuite.Geometries;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using Solribex.Terminal;
using Esri = NetTopologySuite.IO.Esri;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao
{
    public class ModeloApresentacaoTesteDeCalibracao(NavigationController n) : TelaHostMenu<IdentidadeTipoControlador>(n);

    public class ModeloApresentacaoSimularVelocidade(NavigationController n) : TelaHostMenu<IdentidadeTipoControlador>(n);
}

namespace Solribex.Presentation.View
{
    /// <summary>Opens a file the host names through <see cref="Escolher"/> (given the filters); none when it names none.</summary>
    public partial class OpenFileDialog
    {
        public Func<string[], Task<string?>>? Escolher { get; set; }

        /// <summary>The chosen file by its name (without folder), opened for reading.</summary>
        public async Task<Dictionary<string, Stream>> OpenAsync(bool multiselect, string[] filtros)
        {
            var caminho = Escolher is null ? null : await Escolher(filtros);
            return string.IsNullOrWhiteSpace(caminho) ? [] : new() { [Path.GetFileName(caminho)] = File.OpenRead(caminho) };
        }
    }
}

namespace Solribex.Mathematics.Infraestrutura.Shapefile
{
    public abstract class Shape;

    /// <summary>A polygon record: each polygon by its outer ring.</summary>
    public class PolygonShape(Polygon2D[] polygons) : Shape
    {
        public Polygon2D[] Polygons { get; } = polygons;
    }

    public class PolyLineShape(PolyLine2D[] polyLines) : Shape
    {
        public PolyLine2D[] PolyLines { get; } = polyLines;
    }

    public class ShapeMap(Shape[] shapes)
    {
        public Shape[] Shapes { get; } = shapes;
    }

    public partial class InformacaoShapePoligono;

    public static class ShapefileParser
    {
        /// <summary>Reads a .shp/.dbf pair: one shape per record, its points as X (longitude) and Y (latitude).</summary>
        public static ShapeMap ReadShapeFile(Stream shp, Stream dbf)
        {
            static PolyLine2D Linha(Geometry g) => new([.. g.Coordinates.Select(c => new Point2D(c.X, c.Y))]);
            static IEnumerable<Geometry> Partes(Geometry g) => Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN);
            return new([.. Esri.Shapefile.ReadAllFeatures(shp, dbf).Select(f => f.Geometry).Select<Geometry, Shape?>(g => g switch
            {
                Polygon or MultiPolygon => new PolygonShape([.. Partes(g).Select(p => new Polygon2D(Linha(((Polygon)p).ExteriorRing)))]),
                LineString or MultiLineString => new PolyLineShape([.. Partes(g).Select(Linha)]),
                _ => null,
            }).OfType<Shape>()]);
        }
    }
}
