// Stand-in for the host terminal's data messages (identities of devices, sessions, jobs, controller types); not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados
{
    public record IdentidadeDispositivo(string Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    public record IdentidadeTrabalho(Guid Valor)
    {
        /// <summary>No job (the empty identity).</summary>
        public IdentidadeTrabalho() : this(Guid.Empty) { }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados
{
    public record IdentidadeTrabalhoPorAplicacao(IdentidadeTrabalho IdentidadeTrabalho, IdentidadeTipoAplicacao IdentidadeTipoAplicacao);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados
{
    /// <summary>What a controller applies: spraying or the vehicle.</summary>
    public record IdentidadeTipoAplicacao(ushort Valor)
    {
        public static IdentidadeTipoAplicacao Pulverizacao { get; } = new(1);

        public static IdentidadeTipoAplicacao Veiculo { get; } = new(2);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao
{
    public static class FabricaIdentidadeTipoAplicacao
    {
        public static IdentidadeTipoAplicacao Pulverizacao => IdentidadeTipoAplicacao.Pulverizacao;

        public static IdentidadeTipoAplicacao Veiculo => IdentidadeTipoAplicacao.Veiculo;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados
{
    /// <summary>A controller type: its application and its number within it.</summary>
    public record IdentidadeTipoControlador(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, ushort Valor)
    {
        public IdentidadeTipoControlador() : this(new IdentidadeTipoAplicacao(0), 0) { }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador
{
    public enum IdentidadeTipoControladorPulverizacao : ushort { PulverizacaoPonteH = 1, PulverizacaoTransistor = 2, Pulverizador = PulverizacaoPonteH }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador
{
    public enum IdentidadeTipoControladorVeiculo : ushort { VeiculoNenhum = 1, VeiculoGuia = 2, GuiaViaExterna = VeiculoGuia }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados
{
    /// <summary>One controller of one device.</summary>
    public record IdentidadeDispositivoControlando(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeTipoControlador IdentidadeTipoControlador);
}
