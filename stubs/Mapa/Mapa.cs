// Stand-in for the host terminal's 3D map: the Solribex.Mapa messages, a plain renderer that keeps its layers and polygons and prints each command, and the map service; not this project's code.
using System.Collections.Concurrent;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mapa.Mensagens.Veiculos.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens.Mapas.Dados
{
    public record IdentidadeMapa(Guid Valor);
}

namespace Solribex.Mapa.Mensagens.LayersImutaveis.Dados
{
    public enum LayerType { POLYGON_2D }

    public record IdentidadeMapaLayerImutavel(IdentidadeMapa IdentidadeMapa, int Valor);
}

namespace Solribex.Mapa.Mensagens.Veiculos.Dados
{
    public record IdentidadeMapaVeiculo(IdentidadeMapa IdentidadeMapa, int Valor);
}

namespace Solribex.Mapa.Mensagens
{
    public enum AvisosMapa { Sucesso = 0, MapaNaoEncontrado, LayerNaoEncontrado }

    /// <summary>The renderer a view hands to its screen: takes one map command and answers it.</summary>
    public interface IMapa3DLight
    {
        object Receber(object comando);
    }

    public partial class LayerImutavel(LayerType tipo)
    {
        public LayerType Tipo { get; } = tipo;
        public float Distancia { get; set; }
        public LegendWithPaint? Legenda { get; set; }
        public List<(Polygon2D Poligono, float Valor)> Poligonos { get; } = [];
    }

    /// <summary>A plain renderer: keeps what it was told and prints one line per command.</summary>
    public partial class Mapa3DLight : IMapa3DLight
    {
        private readonly object trava = new();

        public bool GridVisivel { get; private set; } = true;
        public bool Perspectiva { get; private set; } = true;
        public (float X1, float Y1, float X2, float Y2)? VistaAerea { get; private set; }
        public int Zoom { get; private set; }
        public IdentidadeMapaVeiculo? Veiculo { get; private set; }
        public int Redesenhos { get; private set; }
        public List<LayerImutavel> Layers { get; } = [];

        public object Receber(object comando)
        {
            lock (trava)
            {
                Console.WriteLine($"Mapa3D: {comando}");
                switch (comando)
                {
                    case CadastrarLayerImutavel c:
                        Layers.Add(new LayerImutavel(c.LayerType));
                        return new IdentidadeMapaLayerImutavel(c.IdentidadeMapa, Layers.Count - 1);
                    case AlterarVisibilidadeGrid c: GridVisivel = c.Visivel; break;
                    case LigarPerspectiva c: Perspectiva = c.Ligar; break;
                    case LigarVistaAerea c: (VistaAerea, Perspectiva) = ((c.X1, c.Y1, c.X2, c.Y2), false); break;
                    case AlterarZoom c: Zoom += c.Aproximar ? 1 : -1; break;
                    case SelecionarVeiculo c: Veiculo = c.IdentidadeMapaVeiculo; break;
                    case RedesenharMapa: Redesenhos++; break;
                    case ComandoLayer c when c.IdentidadeMapaLayerImutavel.Valor >= Layers.Count: return AvisosMapa.LayerNaoEncontrado;
                    case AlterarDistanciaDeVizualizacaoLayerImutavel c: Layers[c.IdentidadeMapaLayerImutavel.Valor].Distancia = c.Distancia; break;
                    case CadastrarPoligonoImutavel c: Layers[c.IdentidadeMapaLayerImutavel.Valor].Poligonos.Add((c.Poligono, c.Valor)); break;
                    case AlterarLegendaImutavel c: Layers[c.IdentidadeMapaLayerImutavel.Valor].Legenda = c.Legenda; break;
                }
                return AvisosMapa.Sucesso;
            }
        }
    }
}

namespace Solribex.Mapa.Mensagens.Mapas
{
    /// <summary>A command to one registered map.</summary>
    public abstract record ComandoMapa(IdentidadeMapa IdentidadeMapa) : IComando<AvisosMapa>;

    public record CadastrarMapa(IMapa3DLight Mapa) : IComando<IdentidadeMapa?>;

    public record DescadastrarMapa(IdentidadeMapa IdentidadeMapa) : ComandoMapa(IdentidadeMapa);

    public record AlterarVisibilidadeGrid(IdentidadeMapa IdentidadeMapa, bool Visivel, bool VisivelEixos) : ComandoMapa(IdentidadeMapa);

    public record LigarPerspectiva(IdentidadeMapa IdentidadeMapa, bool Ligar) : ComandoMapa(IdentidadeMapa);

    public record LigarVistaAerea(IdentidadeMapa IdentidadeMapa, float X1, float Y1, float X2, float Y2) : ComandoMapa(IdentidadeMapa);

    public record AlterarZoom(IdentidadeMapa IdentidadeMapa, bool Aproximar) : ComandoMapa(IdentidadeMapa);

    public record RedesenharMapa(IdentidadeMapa IdentidadeMapa) : ComandoMapa(IdentidadeMapa);
}

namespace Solribex.Mapa.Mensagens.Veiculos
{
    public record SelecionarVeiculo(IdentidadeMapaVeiculo IdentidadeMapaVeiculo) : ComandoMapa(IdentidadeMapaVeiculo.IdentidadeMapa);
}

namespace Solribex.Mapa.Mensagens.LayersImutaveis
{
    public record CadastrarLayerImutavel(IdentidadeMapa IdentidadeMapa, LayerType LayerType) : IComando<IdentidadeMapaLayerImutavel?>;

    /// <summary>A command to one layer of a registered map.</summary>
    public abstract record ComandoLayer(IdentidadeMapaLayerImutavel IdentidadeMapaLayerImutavel) : ComandoMapa(IdentidadeMapaLayerImutavel.IdentidadeMapa);

    public record AlterarDistanciaDeVizualizacaoLayerImutavel(IdentidadeMapaLayerImutavel IdentidadeMapaLayerImutavel, float Distancia) : ComandoLayer(IdentidadeMapaLayerImutavel);

    public record CadastrarPoligonoImutavel(IdentidadeMapaLayerImutavel IdentidadeMapaLayerImutavel, Polygon2D Poligono, float Valor) : ComandoLayer(IdentidadeMapaLayerImutavel);

    public record AlterarLegendaImutavel(IdentidadeMapaLayerImutavel IdentidadeMapaLayerImutavel, LegendWithPaint Legenda) : ComandoLayer(IdentidadeMapaLayerImutavel);
}

namespace Solribex.Threading
{
    public static class SynchronizationContextExtensions
    {
        /// <summary>Continues the awaiting method on this context.</summary>
        public static SynchronizationContextAwaiter SwitchTo(this SynchronizationContext context) => new(context);
    }
}

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>The registered maps and their renderers.</summary>
        public ConcurrentDictionary<IdentidadeMapa, IMapa3DLight> Mapas { get; } = new();
    }

    public class ServicoMapa : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var mapas = host.Armazem.Mapas;
            host.Bus.Handle<CadastrarMapa, IdentidadeMapa?>(m =>
            {
                var identidade = new IdentidadeMapa(Guid.NewGuid());
                mapas[identidade] = m.Mapa;
                m.Mapa.Receber(m);
                return identidade;
            });
            host.Bus.Handle<DescadastrarMapa, AvisosMapa>(m =>
                mapas.TryRemove(m.IdentidadeMapa, out var mapa) ? (AvisosMapa)mapa.Receber(m) : AvisosMapa.MapaNaoEncontrado);
            host.Bus.Handle<CadastrarLayerImutavel, IdentidadeMapaLayerImutavel?>(m =>
                mapas.TryGetValue(m.IdentidadeMapa, out var mapa) ? (IdentidadeMapaLayerImutavel)mapa.Receber(m) : null);
            Comando<AlterarVisibilidadeGrid>(host, mapas);
            Comando<LigarPerspectiva>(host, mapas);
            Comando<LigarVistaAerea>(host, mapas);
            Comando<AlterarZoom>(host, mapas);
            Comando<RedesenharMapa>(host, mapas);
            Comando<SelecionarVeiculo>(host, mapas);
            Comando<AlterarDistanciaDeVizualizacaoLayerImutavel>(host, mapas);
            Comando<CadastrarPoligonoImutavel>(host, mapas);
            Comando<AlterarLegendaImutavel>(host, mapas);
        }

        private static void Comando<T>(HostTerminal host, ConcurrentDictionary<IdentidadeMapa, IMapa3DLight> mapas) where T : ComandoMapa
            => host.Bus.Handle<T, AvisosMapa>(m => mapas.TryGetValue(m.IdentidadeMapa, out var mapa) ? (AvisosMapa)mapa.Receber(m) : AvisosMapa.MapaNaoEncontrado);
    }
}
