// Stand-in for the host terminal's alarm records, queries and events; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Framework.Modelo.Consulta
{
    /// <summary>One page of a query's items.</summary>
    public record PaginaResultado<T>(T[] Itens, int Total);

    /// <summary>A moment as the store keeps it.</summary>
    public readonly record struct DataHora(DateTime Valor)
    {
        public DateTime ToDateTime() => Valor;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados
{
    /// <summary>An alarm: its application and its number within it.</summary>
    public record IdentidadeAlarme(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, ushort Valor);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes
{
    public static class FabricaIdentidadeAlarmePulverizacao
    {
        private static IdentidadeAlarme Criar(ushort valor) => new(IdentidadeTipoAplicacao.Pulverizacao, valor);

        public static IdentidadeAlarme Nenhum { get; } = Criar(0);
        public static IdentidadeAlarme VazaoMinimaLitrosPorMinuto { get; } = Criar(1);
        public static IdentidadeAlarme CapacidadeTanqueMinimaLitros { get; } = Criar(2);
        public static IdentidadeAlarme DoseAltas { get; } = Criar(3);
        public static IdentidadeAlarme DoseBaixada { get; } = Criar(4);
        public static IdentidadeAlarme FluxoParado { get; } = Criar(5);
        public static IdentidadeAlarme PerdaDeSinalGps { get; } = Criar(6);
        public static IdentidadeAlarme FalhaFecharVálvula { get; } = Criar(7);
        public static IdentidadeAlarme SistemaCalibrado { get; } = Criar(8);
        public static IdentidadeAlarme TanqueAbastercido { get; } = Criar(9);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes
{
    public static class FabricaIdentidadeAlarmeVeiculo
    {
        private static IdentidadeAlarme Criar(ushort valor) => new(IdentidadeTipoAplicacao.Veiculo, valor);

        public static IdentidadeAlarme Nenhum { get; } = Criar(0);
        public static IdentidadeAlarme VelocidadeMaxima { get; } = Criar(1);
        public static IdentidadeAlarme VelocidadeAngularMaxima { get; } = Criar(2);
        public static IdentidadeAlarme DesvioTrajetoria { get; } = Criar(3);
        public static IdentidadeAlarme SaiuDaBordadura { get; } = Criar(4);
        public static IdentidadeAlarme TipoDeSinalGPS { get; } = Criar(5);
        public static IdentidadeAlarme PerdaDeSinalGPS { get; } = Criar(6);
        public static IdentidadeAlarme QuantidadeBaixasDeSatelite { get; } = Criar(7);
        public static IdentidadeAlarme Bandeira { get; } = Criar(8);
        public static IdentidadeAlarme GanhaSinhalGPS { get; } = Criar(9);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores
{
    public class SensoresVeiculo;
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados
{
    public record IdentidadeApontamentoAlarme(IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao, IdentidadeAlarme IdentidadeAlarme, DataHora DataHora);

    /// <summary>An alarm raised during a job.</summary>
    public record ApontamentoAlarme(IdentidadeApontamentoAlarme Identidade);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    public record IdentidadeApontamentoAlarmeResumido(IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao, IdentidadeAlarme IdentidadeAlarme, DataHora DataHora);

    /// <summary>A summary of repeated alarms raised during a job.</summary>
    public record ApontamentoAlarmeResumido(IdentidadeApontamentoAlarmeResumido Identidade);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme
{
    public enum AvisosApontamentoAlarme { Nulo = 0, NaoEncontrado }

    public class ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao, int pagina, int tamanhoPagina, bool ascendente)
        : IConsulta<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;
        public int Pagina { get; } = pagina;
        public int TamanhoPagina { get; } = tamanhoPagina;
        public bool Ascendente { get; } = ascendente;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido
{
    public enum AvisosApontamentoAlarmeResumido { Nulo = 0, NaoEncontrado }

    public class ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao, int pagina, int tamanhoPagina, bool ascendente)
        : IConsulta<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;
        public int Pagina { get; } = pagina;
        public int TamanhoPagina { get; } = tamanhoPagina;
        public bool Ascendente { get; } = ascendente;
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme
{
    /// <summary>Published when an alarm of the application whose sensors are <typeparamref name="TSensores"/> is recorded.</summary>
    public record ApontamentoAlarmeAlterada<TSensores>(ApontamentoAlarme ApontamentoAlarme);
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido
{
    public record ApontamentoAlarmeResumidoAlterada<TSensores>(ApontamentoAlarmeResumido ApontamentoAlarmeResumido);
}
