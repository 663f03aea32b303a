/*
 * Presents a settings screen where a sprayer's tank capacity and low-tank alarm level are edited
 * in litres. On start it picks the spraying entry from the given controller types and gets the
 * device from the current session. It then loads that device's spraying controller record,
 * creating the applying and controlling records when the first load fails. Edited values sit
 * beside copies of the last loaded or saved values, and the save command writes the capacity and
 * an alarm percentage back through the repository, refreshing those copies only on success.
 */
using System;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao
{
    public class
        ModeloApresentacaoConfiguracaoCapacidadeTanque : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        private readonly Bus bus;
        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        /// <summary>
        /// Stays null until OnRunStarting obtains a record, and FuncaoSalvar checks it to choose
        /// between saving and simply leaving the screen.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoPulverizacao> dispositivoControlando;
        private ICommand comandoSalvar;
        private ICommand comandoVoltar;
        private ICommand showPopupSalvar;
        private float capacidadeDoTanque;
        private float litrosNivelAlarme;
        /// <summary>
        /// Last loaded or saved capacity, changed only by loading and by a successful save, so it
        /// can differ from the edited CapacidadeDoTanque while the user types.
        /// </summary>
        private float capacidadeDoTanqueAtual;
        /// <summary>
        /// Last loaded or saved alarm level in litres, kept apart from the edited LitrosNivelAlarme
        /// in the same way.
        /// </summary>
        private float litrosNivelAlarmeAtual;

        public ModeloApresentacaoConfiguracaoCapacidadeTanque(Bus bus, MessageDialog messageDialog,
            NavigationController navigationController)
        {
            this.bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;

            ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);
            ComandoVoltar = new SynchronizedCommand(async () =>
            {
                // Going back pops the screen without writing anything, so unsaved edits are
                // dropped.
                await navigationController.PopAsync<IdentidadeTipoControlador[]>(this).WithSync();
            });
            // Starts as a command that does nothing; FuncaoSalvar executes whatever command is
            // held here after a successful save, so assigning another one through the setter
            // decides what follows a save.
            ShowPopupSalvar = new SynchronizedCommand(() => { });
        }

        public ICommand ComandoSalvar
        {
            get => comandoSalvar;
            set
            {
                if (Equals(comandoSalvar, value)) return;
                comandoSalvar = value;
                OnPropertyChanged(nameof(ComandoSalvar));
            }
        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                if (Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        public ICommand ShowPopupSalvar
        {
            get => showPopupSalvar;
            set
            {
                if (Equals(showPopupSalvar, value)) return;
                showPopupSalvar = value;
                OnPropertyChanged(nameof(ShowPopupSalvar));
            }
        }

        public float CapacidadeDoTanque
        {
            get => capacidadeDoTanque;
            set
            {
                // The exact float comparison means assigning an equal value raises no change
                // notification; the other setters follow the same pattern.
                if (capacidadeDoTanque == value) return;
                capacidadeDoTanque = value;
                OnPropertyChanged(nameof(CapacidadeDoTanque));
            }
        }

        /// <summary>
        /// This value is in litres. The conversion to a percentage happens only on save.
        /// </summary>
        public float LitrosNivelAlarme
        {
            get => litrosNivelAlarme;
            set
            {
                if (litrosNivelAlarme == value) return;
                litrosNivelAlarme = value;
                OnPropertyChanged(nameof(LitrosNivelAlarme));
            }
        }

        public float CapacidadeDoTanqueAtual
        {
            get => capacidadeDoTanqueAtual;
            set
            {
                if (capacidadeDoTanqueAtual == value) return;
                capacidadeDoTanqueAtual = value;
                OnPropertyChanged(nameof(CapacidadeDoTanqueAtual));
            }
        }

        public float LitrosNivelAlarmeAtual
        {
            get => litrosNivelAlarmeAtual;
            set
            {
                if (litrosNivelAlarmeAtual == value) return;
                litrosNivelAlarmeAtual = value;
                OnPropertyChanged(nameof(LitrosNivelAlarmeAtual));
            }
        }

        /// <summary>
        /// Loads the spraying controller's record, or has it created as the tank and dose screens
        /// do, and shows its capacity and its alarm level, which the record keeps as a percentage
        /// of the capacity, in litres.
        /// </summary>
        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // Only the first entry whose application type is spraying is used; any other entries
            // in the input are ignored.
            var tipoControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao);
            var resultSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            // Without a spraying entry or a session the method returns early, leaving every value
            // at 0 and the record null.
            if (tipoControlador == null || !resultSessao.TryGetValue(out var sessao, out _))
                return;

            var identidadeDispositivo = sessao.Identidade.IdentidadeDispositivo;
            var tipo = (IdentidadeTipoControladorPulverizacao)tipoControlador.Valor;
            var result = await RepositorioDispositivoControlandoPulverizacao.Obter(bus, identidadeDispositivo, identidadeDispositivo, tipo).WithSync();
            if (!result.TryGetValue(out dispositivoControlando, out _))
            {
                // When the controlling record cannot be loaded, the applying record is fetched or
                // initialised first, and only after that succeeds is the controlling record
                // created; a failure at either step ends loading with no record.
                var resultAplicando = await RepositorioDispositivoAplicandoPulverizacao.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo).WithSync();
                if (!resultAplicando.TryGetValue(out _, out _))
                    return;

                result = await RepositorioDispositivoControlandoPulverizacao.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo, tipo, new Metre(3)).WithSync();
                if (!result.TryGetValue(out dispositivoControlando, out _))
                    return;
            }

            // A missing capacity shows as 0, and the chained assignment sets both the edited value
            // and its current copy.
            CapacidadeDoTanque = CapacidadeDoTanqueAtual = dispositivoControlando.Parametros.CapacidadeDoTanque ?? 0f;
            // Converts the stored percentage back to litres using the capacity just assigned: 2000
            // L at 25 gives 2000 × 25 / 100 = 500 L. A missing percentage gives 0 L.
            LitrosNivelAlarme = LitrosNivelAlarmeAtual = CapacidadeDoTanque * (dispositivoControlando.Parametros.PorcentagemNivelDoTanqueAlarme ?? 0f) / 100f;
        }

        /// <summary>
        /// The task goes back to the command, so a failure from the save call is returned to it.
        /// </summary>
        private async Task FuncaoSalvar()
        {
            // With no record loaded there is nothing to save, so save behaves like the back
            // command.
            if (dispositivoControlando == null)
            {
                await navigationController.PopAsync<IdentidadeTipoControlador[]>(this).WithSync();
                return;
            }

            dispositivoControlando.Parametros.CapacidadeDoTanque = CapacidadeDoTanque;
            // Only an upper limit applies here: the alarm is cut to 95% of the capacity, while
            // smaller values, including zero or negative ones, pass unchanged. With a capacity of
            // 1000 L, an entry of 990 L becomes 950 L.
            var litrosNivelAlarmeLimitado = LitrosNivelAlarme < 0.95f * CapacidadeDoTanque ? LitrosNivelAlarme : 0.95f * CapacidadeDoTanque;
            // The device stores the alarm as a percentage of capacity, not in litres. For example,
            // 1900 L of 2000 L is stored as 95, and 500 L of 2000 L as 25. An empty capacity
            // stores 0.
            dispositivoControlando.Parametros.PorcentagemNivelDoTanqueAlarme = CapacidadeDoTanque == 0 ? 0 : 100f * litrosNivelAlarmeLimitado / CapacidadeDoTanque;

            var resposta =
                await RepositorioDispositivoControlandoPulverizacao.Alterar(bus,
                        dispositivoControlando.Identidade.IdentidadeDispositivo, dispositivoControlando)
                    .WithSync();

            // On any other answer the record object already carries the new values, but the
            // current copies keep the old ones and no popup is shown.
            if (resposta == AvisosDispositivoControlando.Sucesso)
            {
                CapacidadeDoTanqueAtual = CapacidadeDoTanque;
                // This copies the value as stored, with the 95% cap applied.
                LitrosNivelAlarmeAtual = litrosNivelAlarmeLimitado;
                ShowPopupSalvar.Execute(null);
            }
        }
    }
}
