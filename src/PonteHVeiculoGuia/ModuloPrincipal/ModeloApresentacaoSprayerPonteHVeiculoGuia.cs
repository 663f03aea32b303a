/*
 * Main sprayer presentation model that only holds services and does no work of its own. Its
 * primary constructor receives the message bus, dialog, navigation controller, synchronization
 * context, ModeloAplicacaoControladorPulverizacaoPonteH and ModeloAplicacaoControladorVeiculoGuia.
 * Each one is stored in a get-only property when the model is constructed.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Threading;
using System.Threading.Tasks;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModuloPrincipal
{
    public class ModeloApresentacaoSprayerPonteHVeiculoGuia(Bus bus,
                                                     MessageDialog messageDialog,
                                                     NavigationController navigationController,
                                                     SynchronizationContext synchronizationContext,
                                                     ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
                                                     ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia
                                                     ) : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// Public, so code holding this model can reach each service directly. None of these
        /// properties can be replaced after construction.
        /// </summary>
        public Bus Bus { get; } = bus;

        public MessageDialog MessageDialog { get; } = messageDialog;

        public NavigationController NavigationController { get; } = navigationController;

        public SynchronizationContext SynchronizationContext { get; } = synchronizationContext;

        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; } = modeloAplicacaoControladorPulverizacaoPonteH;

        public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; } = modeloAplicacaoControladorVeiculoGuia;

        /// <summary>
        /// No start-up work: the model takes Void input, and all properties are already set by the
        /// time it runs.
        /// </summary>
        protected override System.Threading.Tasks.Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }

    }
}
