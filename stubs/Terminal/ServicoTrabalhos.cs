// Stand-in for the host terminal's job service; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        public List<Trabalho> Trabalhos { get; } = [];

        /// <summary>Stores a new job with the given name.</summary>
        public Trabalho CriarTrabalho(string nome)
        {
            var trabalho = new Trabalho(new IdentidadeTrabalho(Guid.NewGuid()), nome);
            Trabalhos.Add(trabalho);
            return trabalho;
        }
    }

    public class ServicoTrabalhos : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterTrabalho, Result<Trabalho, AvisosTrabalho>>(m =>
                armazem.Trabalhos.FirstOrDefault(t => t.Identidade == m.IdentidadeTrabalho) is { } trabalho
                    ? Result<Trabalho, AvisosTrabalho>.Sucesso(trabalho)
                    : Result<Trabalho, AvisosTrabalho>.Falha(AvisosTrabalho.TrabalhoNaoEncontrado));
        }
    }
}
