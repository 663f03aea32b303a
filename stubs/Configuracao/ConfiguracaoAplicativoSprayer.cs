// Stand-in for the host terminal's sprayer configurations (the controller types each one drives) and their service; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    /// <summary>One controller type that a configuration drives.</summary>
    public record ConfiguracaoAplicativoAplicacao(IdentidadeTipoControlador Identidade);

    public class ColecaoConfiguracaoAplicativoAplicacao(IEnumerable<ConfiguracaoAplicativoAplicacao> itens)
    {
        private readonly ConfiguracaoAplicativoAplicacao[] itens = [.. itens];

        public IEnumerable<ConfiguracaoAplicativoAplicacao> ListarConfiguracaoAplicativoAplicacao() => itens;
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos
{
    public partial class ConfiguracaoAplicativoSprayer(IdentidadeConfiguracaoAplicativoSprayer identidade, ColecaoConfiguracaoAplicativoAplicacao colecao)
    {
        public IdentidadeConfiguracaoAplicativoSprayer Identidade { get; } = identidade;

        public ColecaoConfiguracaoAplicativoAplicacao ColecaoConfiguracaoAplicativoAplicacao { get; } = colecao;
    }

    public class ObterConfiguracaoAplicativoSprayer(IdentidadeDispositivo identidadeDispositivo, IdentidadeConfiguracaoAplicativoSprayer identidade)
        : IConsulta<ConfiguracaoAplicativoSprayer, AvisosConfiguracaoAplicativo>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeConfiguracaoAplicativoSprayer Identidade { get; } = identidade;
    }

    public static class RepositorioConfiguracaoAplicativoSprayer
    {
        public static Task<Result<ConfiguracaoAplicativoSprayer, AvisosConfiguracaoAplicativo>> Obter(Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeConfiguracaoAplicativoSprayer identidade)
            => bus.Send(new ObterConfiguracaoAplicativoSprayer(identidadeDispositivo, identidade));
    }
}

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>
        /// The sprayer configurations: each drives one spraying controller (H-bridge for the PontaH
        /// ones, transistor for the Multiponto ones) and the guided vehicle.
        /// </summary>
        public Dictionary<IdentidadeConfiguracaoAplicativoSprayer, ConfiguracaoAplicativoSprayer> ConfiguracoesAplicativoSprayer { get; } =
            Enum.GetValues<IdentidadeConfiguracaoAplicativoSprayer>().ToDictionary(c => c, c => new ConfiguracaoAplicativoSprayer(c, new([
                new(new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Pulverizacao, (ushort)(c is IdentidadeConfiguracaoAplicativoSprayer.PontaHGuia or IdentidadeConfiguracaoAplicativoSprayer.PontaH3D
                    ? IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH : IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor))),
                new(new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Veiculo, (ushort)IdentidadeTipoControladorVeiculo.VeiculoGuia))])));
    }

    public class ServicoConfiguracaoAplicativoSprayer : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterConfiguracaoAplicativoSprayer, Result<ConfiguracaoAplicativoSprayer, AvisosConfiguracaoAplicativo>>(m =>
                m.IdentidadeDispositivo == armazem.Dispositivo && armazem.ConfiguracoesAplicativoSprayer.TryGetValue(m.Identidade, out var configuracao)
                    ? Result<ConfiguracaoAplicativoSprayer, AvisosConfiguracaoAplicativo>.Sucesso(configuracao)
                    : Result<ConfiguracaoAplicativoSprayer, AvisosConfiguracaoAplicativo>.Falha(AvisosConfiguracaoAplicativo.ConfiguracaoNaoEncontrada));
        }
    }
}
