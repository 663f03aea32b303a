/*
 * Presentation model for a job menu: it receives a job identity, shows the job's name, and offers
 * commands that open the job's map, report or alarm list, each given the same identity, plus a
 * back command. On run start it stores the identity, asks the bus for the device session, and then
 * uses that session's device identity to ask for the job and read its name. A missing session
 * shows a warning dialog and stops the load, while a missing job silently leaves the name
 * unchanged. The identity field is state shared by the start routine and the three navigation
 * handlers, so they push whatever identity the last run received.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus
{
    public class ModeloApresentacaoTelaSelecaoMenuRelatorio : PresentationModelBase<
        IdentidadeTrabalho,
        Void>
    {
        /// <summary>
        /// Each factory is called once per command execution, so every tap pushes a freshly created
        /// presenter rather than reusing one.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoMapaDoTrabalho, IdentidadeTrabalho, Void>> fabricaApresentacaoMapaDoTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioDoTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes;
        private readonly NavigationController navigationController;
        private readonly Bus bus;
        private readonly MessageDialog messageDialog;
        /// <summary>
        /// Holds a default-constructed identity until the run input replaces it; the navigation
        /// handlers read it at the moment they run.
        /// </summary>
        private IdentidadeTrabalho identidadeTrabalho;

        public ModeloApresentacaoTelaSelecaoMenuRelatorio(NavigationController navigationController,
                                                          Bus bus,
                                                          MessageDialog messageDialog,
                                                          Factory<PresenterBase<ModeloApresentacaoMapaDoTrabalho, IdentidadeTrabalho, Void>> fabricaApresentacaoMapaDoTrabalho,
                                                          Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioDoTrabalho,
                                                          Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes)
        {
            this.navigationController = navigationController;
            this.bus = bus;
            this.messageDialog = messageDialog;

            this.fabricaApresentacaoMapaDoTrabalho = fabricaApresentacaoMapaDoTrabalho;
            this.fabricaApresentacaoRelatorioDoTrabalho = fabricaApresentacaoRelatorioDoTrabalho;
            this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;

            this.identidadeTrabalho = new IdentidadeTrabalho();

            // Starts as an empty string so the bound name has a value before the job is loaded or
            // when loading fails.
            NomeDoTrabalho = string.Empty;

            ComandoVoltar = new SynchronizedCommand(
                async () => await navigationController.PopAsync<IdentidadeTrabalho>(this).WithSync());

            ComandoMapaDoTrabalho = new SynchronizedCommand(FuncaoMapaDoTrabalho);

            ComandoRelatorioDoTrabalho = new SynchronizedCommand(FuncaoRelatorioDoTrabalho);

            ComandoAlarmesDoTrabalho = new SynchronizedCommand(FuncaoListaDeAlarmesDoTrabalho);
        }

        public ICommand ComandoVoltar { get; }

        public ICommand ComandoMapaDoTrabalho { get; }

        public ICommand ComandoRelatorioDoTrabalho { get; }

        public ICommand ComandoAlarmesDoTrabalho { get; }

        private string nomeDoTrabalho;
        public string NomeDoTrabalho
        {
            get => nomeDoTrabalho;
            // Only this class writes the name; the ordinal comparison below skips the notification
            // when the same name is loaded again.
            private set
            {
                if (string.Equals(nomeDoTrabalho, value, StringComparison.Ordinal)) return;
                nomeDoTrabalho = value;
                OnPropertyChanged(nameof(NomeDoTrabalho));
            }
        }
        protected override async Task OnRunStarting(IdentidadeTrabalho input)
        {
            // Stored before the session check, so the commands push this job even when the name
            // could not be read.
            identidadeTrabalho = input;

            // The device session is needed first because the job lookup is keyed by the session's
            // device identity.
            var consultaObterSessaoDoDispositivo = await bus.Send(
                new ObterSessaoDoDispositivo())
                .WithSync();

            // With no session, only a warning is shown and the job name stays as it was.
            if (!consultaObterSessaoDoDispositivo.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisosSessaoDoDispositivo))
            {
                // The warning text is the resource message followed directly by the warnings'
                // string form, and the OK-only dialog is awaited before returning.
                await messageDialog.ShowAsync(PulvAplicativo.ModeloApresentacaoRelatorioSessaoDispositivoNaoEncontrada + avisosSessaoDoDispositivo.ToString(), null, EventLevel.Warning, MessageDialogResult.OK)
                    .WithSync();
                return;
            }

            // The job is requested with the session's device identity together with the job
            // identity given as input.
            var consultaTrabalho = await bus.Send(
                new ObterTrabalho(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                input)).WithSync();

            // When the job is not found, its warnings are discarded and no dialog appears, so the
            // name stays empty or keeps a previous run's value.
            if (consultaTrabalho.TryGetValue(out Trabalho trabalho, out AvisosTrabalho avisosTrabalho))
            {
                NomeDoTrabalho = trabalho.Nome;
            }
        }

        /// <summary>
        /// The method returns its task to SynchronizedCommand, so an exception from the push is
        /// returned to the command.
        /// </summary>
        private async Task FuncaoMapaDoTrabalho()
        {
            await navigationController.PushAsync(fabricaApresentacaoMapaDoTrabalho.Create(), identidadeTrabalho)
                .WithSync();
        }
        private async Task FuncaoRelatorioDoTrabalho()
        {
            // Same as the map handler, but pushes a new report presenter with the stored identity.
            await navigationController.PushAsync(fabricaApresentacaoRelatorioDoTrabalho.Create(), identidadeTrabalho)
                .WithSync();
        }

        private async Task FuncaoListaDeAlarmesDoTrabalho()
        {
            // Same pattern for the alarm list presenter.
            await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create(), identidadeTrabalho)
                .WithSync();
        }
    }
}
