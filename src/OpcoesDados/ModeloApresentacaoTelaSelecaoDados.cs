/*
 * Backs a screen with a back command and two commands that push the
 * ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia and ModeloApresentacaoRelatorio pages. Both
 * target presenters are built once from their factories in the constructor and kept in fields, so
 * every press of the same button pushes the same presenter instance. The screen's input and output
 * types are both Void.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.OpcoesDados
{
    public class ModeloApresentacaoTelaSelecaoDados : PresentationModelBase<Void, Void>
    {
        private readonly NavigationController navigationController;
        private readonly PresenterBase<ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia, Void, Void> apresentacaoMapaDoTrabalho;
        private readonly PresenterBase<ModeloApresentacaoRelatorio, Void, Void> apresentacaoRelatorioDoTrabalho;

        public ModeloApresentacaoTelaSelecaoDados(NavigationController navigationController, Factory<PresenterBase<ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia, Void, Void>> fabricaApresentacaoMapaDoTrabalho, Factory<PresenterBase<ModeloApresentacaoRelatorio, Void, Void>> fabricaApresentacaoRelatorioDoTrabalho)
        {
            this.navigationController = navigationController;
            ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
            ComandoMapaDoTrabalho = new SynchronizedCommand(FuncaoMapaDoTrabalho);
            ComandoRelatorioDoTrabalho = new SynchronizedCommand(FuncaoRelatorioDoTrabalho);
            // Create is called here and nowhere else, so a page that is opened, closed and
            // reopened through its command is the same presenter object each time.
            apresentacaoMapaDoTrabalho = fabricaApresentacaoMapaDoTrabalho.Create();
            apresentacaoRelatorioDoTrabalho = fabricaApresentacaoRelatorioDoTrabalho.Create();
        }

        public ICommand ComandoVoltar { get; }

        public ICommand ComandoMapaDoTrabalho { get; }

        public ICommand ComandoRelatorioDoTrabalho { get; }

        /// <summary>
        /// There is nothing to load before the screen runs, because the input is Void.
        /// </summary>
        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// Passes this model to PopAsync and awaits the result through WithSync; the two push
        /// methods below follow the same pattern with their stored presenters.
        /// </summary>
        private async void FuncaoVoltar() => await navigationController.PopAsync(this).WithSync();
        private async void FuncaoMapaDoTrabalho() => await navigationController.PushAsync<ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia>(apresentacaoMapaDoTrabalho).WithSync();
        private async void FuncaoRelatorioDoTrabalho() => await navigationController.PushAsync<ModeloApresentacaoRelatorio>(apresentacaoRelatorioDoTrabalho).WithSync();
    }
}
