// Stand-in for the host terminal's work sessions (indicators), continuous telemetry (sections with geometry and sensor values) and their services; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados
{
    /// <summary>An indicator, named as the indicator sets name their figures.</summary>
    public record IdentidadeIndicador(string Nome);

    public record ValorIndicador(IdentidadeIndicador IdentidadeIndicador, float Valor);

    public static class LeitorIndicadores
    {
        /// <summary>Sets each figure of <paramref name="alvo"/> that one of the values names.</summary>
        public static void Preencher(object alvo, IEnumerable<ValorIndicador> valores)
        {
            foreach (var valor in valores)
                alvo.GetType().GetProperty(valor.IdentidadeIndicador.Nome)?.SetValue(alvo, (float?)valor.Valor);
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores
{
    /// <summary>A work session's spraying figures; null where the session has no value.</summary>
    public partial class IndicadoresPulverizacao
    {
        public IndicadoresPulverizacao() { }

        public IndicadoresPulverizacao(IEnumerable<ValorIndicador> lista) => LeitorIndicadores.Preencher(this, lista);

        public float? AreaPercorridaHectare { get; set; }

        public float? AreaTotal { get; set; }

        public float? ProdutoAplicado { get; set; }

        public float? RendimentoHectare { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores
{
    /// <summary>A work session's vehicle figures; null where the session has no value.</summary>
    public partial class IndicadoresVeiculo
    {
        public IndicadoresVeiculo() { }

        public IndicadoresVeiculo(IEnumerable<ValorIndicador> lista) => LeitorIndicadores.Preencher(this, lista);

        public float? AreaTrabalhada { get; set; }
        public float? AreaContorno { get; set; }
        public float? PerimetroContorno { get; set; }
        public float? DistanciaAplicada { get; set; }
        public float? DistanciaPercorrida { get; set; }
        public float? TempoParado { get; set; }
        public float? TempoTrabalhando { get; set; }
        public float? TempoTranslado { get; set; }
        public float? AreaSemAplicar { get; set; }
        public float? VelocidadeMaxima { get; set; }
        public float? VelocidadeMedia { get; set; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados
{
    public record ColecaoValorIndicador(ValorIndicador[] ListaIndicadores);

    /// <summary>One work session of a job in one application, with its indicators.</summary>
    public record SessaoDeTrabalho(IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao, ColecaoValorIndicador ColecaoValorIndicador);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho
{
    public enum AvisosSessaoDeTrabalho { Nulo = 0, SessaoDeTrabalhoNaoEncontrada }

    public class ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int indicePagina, int tamanhoPagina, bool mostrarApenasPorIndice) : IConsulta<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>
    {
        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;
        public int IndicePagina { get; } = indicePagina;
        public int TamanhoPagina { get; } = tamanhoPagina;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados
{
    public record ValorSensor(IdentidadeSensor IdentidadeSensor, float Valor);

    public record ColecaoValorSensor(ValorSensor[] ListaSensores);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores
{
    public static partial class FabricaIdentidadeSensorPulverizacao
    {
        public static IdentidadeSensor LitrosPorMinuto { get; } = new(IdentidadeTipoAplicacao.Pulverizacao, 1);
        public static IdentidadeSensor Velocidade { get; } = new(IdentidadeTipoAplicacao.Pulverizacao, 3);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores
{
    public static partial class FabricaIdentidadeSensorVeiculo
    {
        public static IdentidadeSensor Velocidade { get; } = new(IdentidadeTipoAplicacao.Veiculo, 1);
        public static IdentidadeSensor DistanciaLinha { get; } = new(IdentidadeTipoAplicacao.Veiculo, 2);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados
{
    /// <summary>The area one section covered in one record, with the sensor values read there.</summary>
    public record SecaoTelemetriaContinuaGeometria(GeoPolygon2D Geometria, ColecaoValorSensor ColecaoValorSensor);

    /// <summary>One continuous telemetry record of a job in one application: its sections.</summary>
    public record TelemetriaContinuaGeometria(IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao, SecaoTelemetriaContinuaGeometria[] Secoes);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua
{
    public enum AvisosTelemetriaContinua { Sucesso = 0, TelemetriaNaoEncontrada }

    public class ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int indicePagina, int tamanhoPagina, bool ignorarMismatchVersao, bool omitirGeometrias) : IConsulta<PaginaResultado<TelemetriaContinuaGeometria>, AvisosTelemetriaContinua>
    {
        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;
        public int IndicePagina { get; } = indicePagina;
        public int TamanhoPagina { get; } = tamanhoPagina;
    }
}

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        public List<SessaoDeTrabalho> SessoesDeTrabalho { get; } = [];

        public List<TelemetriaContinuaGeometria> TelemetriasContinua { get; } = [];
    }

    public class ServicoRelatorios : IServicoTerminal
    {
        private static PaginaResultado<T> Pagina<T>(IEnumerable<T> itens, int indice, int tamanho)
        {
            var todos = itens.ToArray();
            return new([.. todos.Skip((int)Math.Min((long)indice * tamanho, int.MaxValue)).Take(tamanho)], todos.Length);
        }

        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao, Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>(m =>
                Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>.Sucesso(Pagina(
                    armazem.SessoesDeTrabalho.Where(s => s.IdentidadeTrabalhoPorAplicacao == m.IdentidadeTrabalhoPorAplicacao), m.IndicePagina, m.TamanhoPagina)));
            host.Bus.Handle<ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao, Result<PaginaResultado<TelemetriaContinuaGeometria>, AvisosTelemetriaContinua>>(m =>
                Result<PaginaResultado<TelemetriaContinuaGeometria>, AvisosTelemetriaContinua>.Sucesso(Pagina(
                    armazem.TelemetriasContinua.Where(t => t.IdentidadeTrabalhoPorAplicacao == m.IdentidadeTrabalhoPorAplicacao), m.IndicePagina, m.TamanhoPagina)));
        }
    }
}
