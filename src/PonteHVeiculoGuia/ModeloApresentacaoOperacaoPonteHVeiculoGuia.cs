/*
 * Holds the bindable state of an operation view: the constructor stores a navigation controller
 * and two application-model controllers and builds a back command, while spreader parameters and
 * an application width stay unset until a caller assigns them. Each public setter raises
 * PropertyChanged only when the value actually changes, and the back command pops this model from
 * the navigation controller.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia
{
    public class ModeloApresentacaoOperacaoPonteHVeiculoGuia : PresentationModelBase<Void, Void>
    {
        private readonly NavigationController navigationController;

        /// <summary>
        /// The controllers are assigned through their properties, so the change guard applies: a
        /// non-null argument raises one PropertyChanged as it replaces the initial null, while a
        /// null argument leaves the property null and raises nothing.
        /// </summary>
        public ModeloApresentacaoOperacaoPonteHVeiculoGuia(NavigationController navigationController, ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH, ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia)
        {
            this.navigationController = navigationController;
            ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
            // The command wraps Voltar with the WaitForTheActionToFinish behavior and
            // attachToRunProperty set; it is assigned through ComandoVoltar, so replacing it later
            // also notifies bindings.
            ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.WaitForTheActionToFinish, attachToRunProperty: true);
        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                // Static object.Equals is used, so two nulls count as equal and otherwise the
                // value's own Equals decides whether the set is skipped; the other reference-typed
                // properties follow the same rule.
                if (Equals(comandoVoltar, value))
                    return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }


        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH
        {
            get => modeloAplicacaoControladorPulverizacaoPonteH; set
            {
                if (Equals(modeloAplicacaoControladorPulverizacaoPonteH, value))
                    return;
                modeloAplicacaoControladorPulverizacaoPonteH = value;
                OnPropertyChanged(nameof(ModeloAplicacaoControladorPulverizacaoPonteH));
            }
        }
        public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia
        {
            get => modeloAplicacaoControladorVeiculoGuia; set
            {
                if (Equals(modeloAplicacaoControladorVeiculoGuia, value))
                    return;
                modeloAplicacaoControladorVeiculoGuia = value;
                OnPropertyChanged(nameof(ModeloAplicacaoControladorVeiculoGuia));
            }
        }
        public ParametrosAplicativoSpreader ParametrosAplicativoSpreader
        {
            get => parametrosAplicativoSpreader; set
            {
                if (Equals(parametrosAplicativoSpreader, value))
                    return;
                parametrosAplicativoSpreader = value;
                OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
            }
        }

        public double LarguraDaAplicacao
        {
            get => larguraDaAplicacao;
            set
            {
                // Plain double equality: NaN never equals NaN, so assigning NaN over NaN stores
                // and notifies again, while 0.0 and -0.0 compare equal, so switching between them
                // raises nothing.
                if (larguraDaAplicacao == value)
                    return;
                larguraDaAplicacao = value;
                OnPropertyChanged(nameof(LarguraDaAplicacao));
            }
        }

        /// <summary>
        /// No preparation at run start; it returns an already completed task.
        /// </summary>
        protected override Task OnRunStarting(Void input) => Task.CompletedTask;

        /// <summary>
        /// Returns the pop's task, so SynchronizedCommand waits for it and an exception thrown by
        /// PopAsync reaches the command.
        /// </summary>
        private async Task Voltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }



        /// <summary>
        /// Backing fields are hidden from the debugger so only the notifying properties show there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand comandoVoltar;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ParametrosAplicativoSpreader parametrosAplicativoSpreader;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double larguraDaAplicacao;

    }
}
