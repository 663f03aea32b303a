/*
 * Presentation model that takes no input and returns no output; it offers a back command that pops
 * this instance from the navigation controller, and a bindable text property that starts at a
 * fixed label. The command property and the text property raise change notifications only when the
 * value actually changes.
 */
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao
{
    public class ModeloApresentacaoConfiguracaoBicos : PresentationModelBase<
        Void,
        Void>
    {
        private readonly NavigationController navigationController;

        public ModeloApresentacaoConfiguracaoBicos(NavigationController navigationController)
        {
            this.navigationController = navigationController;

            // The back command awaits the pop of this very instance through the controller
            // captured in the constructor.
            ComandoVoltar = new SynchronizedCommand(
                async () => await navigationController.PopAsync(this).WithSync());
        }


        private ICommand comandoVoltar;
        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                // Returning early on an equal command keeps bound views from being told of a
                // change that did not happen.
                if (Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        private string larguraDaSecao = "DADOS FIXOS";
        public string LarguraDaSecao
        {
            get => larguraDaSecao;
            set
            {
                if (string.Equals(larguraDaSecao, value, System.StringComparison.Ordinal)) return;
                larguraDaSecao = value;
                OnPropertyChanged(nameof(LarguraDaSecao));
            }
        }


        /// <summary>
        /// Nothing needs loading, so the run starts with an already completed task.
        /// </summary>
        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }
}
