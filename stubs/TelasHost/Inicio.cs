// Stand-in for the host terminal's job management screen; not this project's code.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Presentation.View;
using Solribex.Terminal;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho
{
    /// <summary>
    /// Lists the stored jobs; picking one (by its number in the list) or creating one by name pops
    /// with its identity, going back pops with the job it was given.
    /// </summary>
    public class ModeloApresentacaoGerenciamentoTrabalho : PresentationModelBase<IdentidadeTrabalho, IdentidadeTrabalho>
    {
        private readonly NavigationController navigationController;
        private readonly Armazem armazem;
        private IdentidadeTrabalho? atual;

        public ModeloApresentacaoGerenciamentoTrabalho(NavigationController navigationController, Armazem armazem)
        {
            this.navigationController = navigationController;
            this.armazem = armazem;
            ComandoSelecionar = new SynchronizedCommand(() => Sair(armazem.Trabalhos.ElementAtOrDefault(TrabalhoSelecionado)?.Identidade));
            ComandoCriar = new SynchronizedCommand(() => Sair(string.IsNullOrWhiteSpace(NomeNovoTrabalho) ? null : armazem.CriarTrabalho(NomeNovoTrabalho).Identidade));
            ComandoVoltar = new SynchronizedCommand(() => navigationController.PopAsync(this, atual));
        }

        public ObservableCollection<string> Trabalhos { get; } = [];

        public int TrabalhoSelecionado { get; set; } = -1;

        public string? NomeNovoTrabalho { get; set; }

        public ICommand ComandoSelecionar { get; }

        public ICommand ComandoCriar { get; }

        public ICommand ComandoVoltar { get; }

        protected override Task OnRunStarting(IdentidadeTrabalho input)
        {
            atual = input;
            foreach (var trabalho in armazem.Trabalhos)
                Trabalhos.Add(trabalho.Nome);
            TrabalhoSelecionado = armazem.Trabalhos.FindIndex(t => t.Identidade == input);
            return Task.CompletedTask;
        }

        private Task Sair(IdentidadeTrabalho? trabalho) => trabalho is null ? Task.CompletedTask : navigationController.PopAsync(this, trabalho);
    }
}
