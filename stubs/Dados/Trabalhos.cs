// Stand-in for the host terminal's job records and queries; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    /// <summary>A job: what the terminal works on, by name.</summary>
    public partial class Trabalho(IdentidadeTrabalho identidade, string nome)
    {
        public IdentidadeTrabalho Identidade { get; } = identidade;

        public string Nome { get; set; } = nome;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos
{
    public enum AvisosTrabalho { Nulo = 0, TrabalhoNaoEncontrado }

    public class ObterTrabalho(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalho identidadeTrabalho)
        : IConsulta<Trabalho, AvisosTrabalho>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalho IdentidadeTrabalho { get; } = identidadeTrabalho;
    }
}
