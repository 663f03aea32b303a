/*
 * Maintenance menu model with two commands: leave the screen, or open the valve setup screen. The
 * constructor builds both commands and a fixed two-entry array of controller type identities, a
 * spraying one paired with 2 and a vehicle one paired with 1. The valve command picks one entry
 * from that array by application identity and pushes it as the new screen's input. Nothing is
 * loaded when the screen starts, so both commands work as soon as the model is constructed.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.OpcoesManutencao
{
    public class ModeloApresentacaoTelaSelecaoManutencao : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// The one navigation stack both handlers use: the back command pops this model from it and
        /// the valve command pushes onto it.
        /// </summary>
        private readonly NavigationController navigationController;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental;
        /// <summary>
        /// Built once by the constructor and never reassigned. Its order matters to FirstOrDefault,
        /// which takes the first entry matching the spraying identity.
        /// </summary>
        private Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[] identidadesTiposControlador;


        public ModeloApresentacaoTelaSelecaoManutencao(NavigationController navigationController,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental
            )
        {
            this.navigationController = navigationController;
            this.fabricaApresentacaoConfiguracaoControladorFluxoIncremental = fabricaApresentacaoConfiguracaoControladorFluxoIncremental;
            // The command properties are get-only, so these two commands stay fixed for the
            // model's lifetime.
            this.ComandoVoltar = new SynchronizedCommand(this.FuncaoVoltar);
            this.ComandoConfigurarValvula = new SynchronizedCommand(this.FuncaoConfigurarValvula);
            identidadesTiposControlador = new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[2]
          {
                new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador(
                    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao,
                    2),
                new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador(
                    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Veiculo,
                    1),
          };
        }

        public ICommand ComandoConfigurarValvula { get; }

        public ICommand ComandoVoltar { get; }

        /// <summary>
        /// Returns an already completed task, because the screen takes Void input and needs no
        /// setup before running.
        /// </summary>
        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Removes this model from the stack. The handler is async void, so the command's call
        /// returns at the first await rather than when the pop finishes.
        /// </summary>
        private async void FuncaoVoltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }

        private async void FuncaoConfigurarValvula()
        {
            // Creates a fresh valve setup presenter per press and hands it the spraying identity
            // from the array owned by this menu.
            await navigationController.PushAsync(this.fabricaApresentacaoConfiguracaoControladorFluxoIncremental.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
        }
    }
}
