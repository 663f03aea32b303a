/*
 * Backs a report view that looks up the customer for the current device session and shows it as
 * Cliente. A device monitor is handed in through SetMonitorDispositivos or its property;
 * ComandoBuscarCliente runs TaskBuscarCliente, which needs a monitor with a selected job before it
 * sends an ObterCliente query over the bus, then stores the result or shows the error in a dialog.
 * ComandoVoltar pops this model from the navigation controller, and notifying setters raise
 * PropertyChanged only on a real change.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes;
namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia
{
    public class ModeloApresentacaoRelatorio : PresentationModelBase<Void, Void>
    {
        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// Both commands are built here with the same WaitForTheActionToFinish behavior and
        /// attachToRunProperty set.
        /// </summary>
        public ModeloApresentacaoRelatorio(Bus bus, MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizationContext,
        ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia)
        {
            ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
            Bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;
            this.synchronizationContext = synchronizationContext;
            ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            ComandoBuscarCliente = new SynchronizedCommand(TaskBuscarCliente, SynchronizationBehavior.WaitForTheActionToFinish, attachToRunProperty: true);
            ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.WaitForTheActionToFinish, attachToRunProperty: true);
        }

        /// <summary>
        /// Get-only and set once in the constructor, so unlike ComandoVoltar it never raises
        /// PropertyChanged.
        /// </summary>
        public ICommand ComandoBuscarCliente { get; }

        public ICommand ComandoVoltar { get => comandoVoltar; set { if (Equals(comandoVoltar, value)) return; comandoVoltar = value; OnPropertyChanged(nameof(ComandoVoltar)); } }
        public MonitorDispositivos MonitorDispositivos { get => monitorDispositivos; set { if (Equals(monitorDispositivos, value)) return; monitorDispositivos = value; OnPropertyChanged(nameof(MonitorDispositivos)); } }
        /// <summary>
        /// The three percentage texts have private setters and compare ordinally, so only an exact
        /// character change notifies; null and empty count as different values.
        /// </summary>
        public string TrabalhadoPorcentagem
        {
            get => trabalhadoPorcentagem;
            private set
            {
                if (string.Equals(trabalhadoPorcentagem, value, StringComparison.Ordinal))
                    return;
                trabalhadoPorcentagem = value;
                OnPropertyChanged(nameof(TrabalhadoPorcentagem));
            }
        }
        public string EmTransladoPorcentagem
        {
            get => emTransladoPorcentagem;
            private set
            {
                if (string.Equals(emTransladoPorcentagem, value, StringComparison.Ordinal))
                    return;
                emTransladoPorcentagem = value;
                OnPropertyChanged(nameof(EmTransladoPorcentagem));
            }
        }
        public string ParadoPorcentagem
        {
            get => paradoPorcentagem;
            private set
            {
                if (string.Equals(paradoPorcentagem, value, StringComparison.Ordinal))
                    return;
                paradoPorcentagem = value;
                OnPropertyChanged(nameof(ParadoPorcentagem));
            }
        }

        /// <summary>
        /// Assigned once in the constructor and never replaced, so these need no change
        /// notification.
        /// </summary>
        public Bus Bus { get; }
        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }
        public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }
        /// <summary>
        /// Private setter: within this class only TaskBuscarCliente changes it, to the query result
        /// or to null on failure.
        /// </summary>
        public Cliente Cliente { get => cliente; private set { if (Equals(cliente, value)) return; cliente = value; OnPropertyChanged(nameof(Cliente)); } }

        /// <summary>
        /// Goes through the property setter, so passing the current monitor again raises no
        /// notification.
        /// </summary>
        public void SetMonitorDispositivos(MonitorDispositivos monitor)
        {
            MonitorDispositivos = monitor;
        }
        public async Task TaskBuscarCliente()
        {
            // Each link of the chain is checked in order, so a missing monitor, inner monitor,
            // selection or job makes the lookup a silent no-op with no query and no dialog. The
            // selection only gates the lookup: the query below takes its identities from the
            // spraying controller, not from the selected job.
            if (MonitorDispositivos == null || MonitorDispositivos.MonitorDispositivosTrabalhando == null || MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado == null || MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado.Trabalho == null)
            {
                return;
            }
            // The query pairs the controller's device identity with the client identity from its
            // current device session configuration.
            var query = new ObterCliente(ModeloAplicacaoControladorPulverizacaoPonteH.Identidade.IdentidadeDispositivo,
                                             ModeloAplicacaoControladorPulverizacaoPonteH.SessaoDoDispositivo.Configuracao.IdentidadeCliente);
            // Awaiting the send and then the dialog keeps both inside the task returned to
            // ComandoBuscarCliente.
            var queryResult = await Bus.Send(query).WithSync();
            // On failure Cliente is cleared, so no stale customer stays on screen, and the warning
            // is shown.
            if (queryResult.TryGetValue(out var value, out var error))
            {
                Cliente = value;
            }
            else
            {
                Cliente = null;
                // The error's ToString text becomes the message, with the localized Erro resource
                // as title and the error level.
                await messageDialog.ShowAsync(error.ToString(), Resources.PulvAplicativo.Erro, EventLevel.Error).WithSync();
            }
        }
        /// <summary>
        /// No setup at run start; it returns a completed task.
        /// </summary>
        protected override Task OnRunStarting(Void input) => Task.CompletedTask;
        /// <summary>
        /// Returns the pop's task so the command awaits the navigation and receives any exception
        /// from PopAsync.
        /// </summary>
        private async Task Voltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }
        private int timeIndicator = (int)DateTime.Now.TimeOfDay.TotalSeconds;
        private void Indicadores_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var time = (int)DateTime.Now.TimeOfDay.TotalSeconds;
            if ((time - timeIndicator) < 1)
                return;
            timeIndicator = time;

            if (ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.RendimentoHectare == null) return;
        }

        /// <summary>
        /// Backing fields are hidden from the debugger so only the notifying properties appear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand comandoVoltar;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MonitorDispositivos monitorDispositivos;
        /// <summary>
        /// The percentage fields start as empty strings, so bindings read empty text rather than
        /// null before any value is set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string trabalhadoPorcentagem = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string emTransladoPorcentagem = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string paradoPorcentagem = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Cliente cliente;



    }
}
