// Stand-in for the host terminal's device session messages; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados
{
    public record IdentidadeSessaoDoDispositivo(IdentidadeDispositivo IdentidadeDispositivo, Guid Valor);

    /// <summary>What the session works with: operator, vehicle and job.</summary>
    public class ComandoSessaoDoDispositivo
    {
        public Guid? IdentidadeOperador { get; set; }

        public Guid? IdentidadeVeiculo { get; set; }

        public IdentidadeTrabalho? IdentidadeTrabalho { get; set; }

        public ComandoSessaoDoDispositivo Copiar() => (ComandoSessaoDoDispositivo)MemberwiseClone();
    }

    public class ConfiguracaoSessaoDoDispositivo
    {
        public Guid? IdentidadeCliente { get; set; }
    }

    /// <summary>The open session of the terminal's device.</summary>
    public class SessaoDoDispositivo(IdentidadeSessaoDoDispositivo identidade)
    {
        public IdentidadeSessaoDoDispositivo Identidade { get; } = identidade;

        public ComandoSessaoDoDispositivo Comando { get; set; } = new();

        public ConfiguracaoSessaoDoDispositivo Configuracao { get; set; } = new();
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo
{
    public enum AvisosSessaoDoDispositivo { Nulo = 0, Nenhum = 0, SessaoFechada, SessaoNaoEncontrada }

    /// <summary>The open session; with no identity, the session of this terminal.</summary>
    public class ObterSessaoDoDispositivo(IdentidadeDispositivo? identidadeDispositivo = null, IdentidadeSessaoDoDispositivo? identidade = null)
        : IConsulta<SessaoDoDispositivo, AvisosSessaoDoDispositivo>
    {
        public IdentidadeDispositivo? IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeSessaoDoDispositivo? Identidade { get; } = identidade;
    }
}
