/*
 * Operation menu model that turns button presses into navigation. The constructor stores one
 * presenter factory per destination, wraps each handler in a SynchronizedCommand and builds a
 * fixed two-entry controller identity array. A press calls its factory's Create, so each visit
 * gets a new presenter. It pushes that presenter with the input its generic signature asks for, or
 * with none for the Void-input screens. The command properties raise change notification through
 * their setters, but only the constructor assigns them here, and the start hook does no work.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.OpcoesOperacao
{
    /// <summary>
    /// Operation menu: each command pushes one screen; the dose screen receives the controller
    /// type identities, the calibration and work simulation screens the spraying one.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoOperacao : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// The one stack all seven handlers use: six of them push onto it and the back handler pops
        /// this model off it.
        /// </summary>
        private readonly NavigationController navigationController;
        /// <summary>
        /// The second type argument, the identity array, matches what FuncaoBtnConfigDose pushes.
        /// The float? third argument is not read anywhere in this menu.
        /// </summary>
        private readonly Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa;
        private readonly Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModeloApresentacaoConfiguracaoTanquePonteHVeiculoGuia, Void, Void>> fabricaApresentacaoConfiguracaoTanque;
        /// <summary>
        /// The calibration and simulation factories take a single identity, so their handlers must
        /// select one element from the array before pushing.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteCalibracao;
        private readonly Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>> fabricaApresentacaoSimulacaoTrabalho;
        /// <summary>
        /// The alarm and information factories take Void input, so their handlers push the
        /// presenter alone.
        /// </summary>
        private readonly Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModeloApresentacaoListaDeAlarmes, Void, Void>> fabricaApresentacaoListaDeAlarmes;
        private readonly Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModuloPrincipal.ModeloApresentacaoSprayerPonteHVeiculoGuia, Void, Void>> fabricaApresentacaoInformacaoDoSistema;
        /// <summary>
        /// Built once by the constructor. The dose handler passes this array itself, not a copy
        /// made here.
        /// </summary>
        private Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[] identidadesTiposControlador;

        public ModeloApresentacaoTelaSelecaoOperacao(NavigationController navigationController,
            Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoDoseTaxaFixa, Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa,
            Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModeloApresentacaoConfiguracaoTanquePonteHVeiculoGuia, Void, Void>> fabricaApresentacaoConfiguracaoTanque,
            Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteCalibracao,
            Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador, Void>> fabricaApresentacaoSimulacaoTrabalho,
            Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModeloApresentacaoListaDeAlarmes, Void, Void>> fabricaApresentacaoListaDeAlarmes,
            Factory<PresenterBase<Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia.ModuloPrincipal.ModeloApresentacaoSprayerPonteHVeiculoGuia, Void, Void>> fabricaApresentacaoInformacaoDoSistema
            )
        {
            this.navigationController = navigationController;
            this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;
            this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
            this.fabricaApresentacaoTesteCalibracao = fabricaApresentacaoTesteCalibracao;
            this.fabricaApresentacaoSimulacaoTrabalho = fabricaApresentacaoSimulacaoTrabalho;
            this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
            this.fabricaApresentacaoInformacaoDoSistema = fabricaApresentacaoInformacaoDoSistema;
            // Each backing field starts as null, so assigning through the setters calls
            // OnPropertyChanged once per command during construction.
            this.ComandoVoltar = new SynchronizedCommand(this.FuncaoVoltar);
            this.ComandoConfigDose = new SynchronizedCommand(this.FuncaoBtnConfigDose);
            this.ComandoConfigTanque = new SynchronizedCommand(this.FuncaoBtnConfigTanque);
            this.ComandoTesteCalibracao = new SynchronizedCommand(this.FuncaoBtnTesteCalibracao);
            this.ComandoSimularTrabalho = new SynchronizedCommand(this.FuncaoBtnSimularTrabalho);
            this.ComandoListaDeAlarmes = new SynchronizedCommand(this.FuncaoBtnListaDeAlarmes);
            this.ComandoInformacaoSistema = new SynchronizedCommand(this.FuncaoBtnInformacaoSistema);
            // Element 0 pairs the spraying application identity with 2, and element 1 pairs the
            // vehicle identity with 1. The calibration and simulation handlers depend on
            // FirstOrDefault finding the spraying entry here.
            identidadesTiposControlador = new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[2]
            {
                new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador(Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao, 2),
                new Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador(Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Veiculo, 1),
            };
        }

        private ICommand _comandoVoltar;
        public ICommand ComandoVoltar
        {
            get => _comandoVoltar;
            set
            {
                // object.Equals treats two nulls or the same instance as equal, so assigning the
                // current command again raises no notification.
                if (object.Equals(_comandoVoltar, value)) return;

                _comandoVoltar = value;
                OnPropertyChanged();
            }
        }

        private ICommand _comandoConfigDose;
        public ICommand ComandoConfigDose
        {
            get => _comandoConfigDose;
            set
            {
                if (object.Equals(_comandoConfigDose, value)) return;

                _comandoConfigDose = value;
                OnPropertyChanged();
            }
        }

        private ICommand _comandoConfigTanque;
        public ICommand ComandoConfigTanque
        {
            get => _comandoConfigTanque;
            set
            {
                if (object.Equals(_comandoConfigTanque, value)) return;

                _comandoConfigTanque = value;
                OnPropertyChanged();
            }
        }

        private ICommand _comandoTesteCalibracao;
        public ICommand ComandoTesteCalibracao
        {
            get => _comandoTesteCalibracao;
            set
            {
                if (object.Equals(_comandoTesteCalibracao, value)) return;

                _comandoTesteCalibracao = value;
                OnPropertyChanged();
            }
        }

        private ICommand _comandoSimularTrabalho;
        public ICommand ComandoSimularTrabalho
        {
            get => _comandoSimularTrabalho;
            set
            {
                if (object.Equals(_comandoSimularTrabalho, value)) return;

                _comandoSimularTrabalho = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Completes at once, because the menu takes Void input and loads nothing before it runs.
        /// </summary>
        protected override System.Threading.Tasks.Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
        private async void FuncaoVoltar()
        {
            // Pops this model off the stack. The method is async void, so the command does not
            // wait for the pop to finish.
            await navigationController.PopAsync(this).WithSync();
        }

        private async void FuncaoBtnConfigDose()
        {
            // Pushes a new dose presenter with the whole identity array as input, so it gets both
            // the spraying and the vehicle entries.
            await navigationController.PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(), identidadesTiposControlador).WithSync();
        }

        private async void FuncaoBtnConfigTanque()
        {
            // Pushes with no input argument, which matches the Void input of the tank presenter.
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoTanque.Create()).WithSync();
        }

        /// <summary>
        /// The tank, alarm and information screens take no input and pick up their controllers
        /// elsewhere.
        /// </summary>
        private async void FuncaoBtnTesteCalibracao()
        {
            // Takes the first array element whose IdentidadeTipoAplicacao equals
            // IdentidadeTipoAplicacao.Pulverizacao. If none matches, FirstOrDefault returns the
            // supplied new IdentidadeTipoControlador() rather than the type's default.
            await navigationController.PushAsync(fabricaApresentacaoTesteCalibracao.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
        }

        /// <summary>
        /// Work simulation gets the sprayer identity from the array the dose screen gets.
        /// </summary>
        private async void FuncaoBtnSimularTrabalho()
        {
            // Uses the same selection as the calibration handler, so for a given array both
            // screens receive the same entry.
            await navigationController.PushAsync(fabricaApresentacaoSimulacaoTrabalho.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
        }

        private async void FuncaoBtnListaDeAlarmes()
        {
            // The alarm list takes Void input, so only the new presenter is pushed.
            await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create()).WithSync();
        }

        private async void FuncaoBtnInformacaoSistema()
        {
            // Pushes ModeloApresentacaoSprayerPonteHVeiculoGuia. That model gets its bus, dialog,
            // navigation and controller models through its constructor, not through this push.
            await navigationController.PushAsync(fabricaApresentacaoInformacaoDoSistema.Create()).WithSync();
        }

        private ICommand _comandoListaDeAlarmes;
        /// <summary>
        /// Set in the constructor like the other commands. Its setter guard and notification work
        /// the same way as in ComandoVoltar.
        /// </summary>
        public ICommand ComandoListaDeAlarmes
        {
            get => _comandoListaDeAlarmes;
            set
            {
                if (object.Equals(_comandoListaDeAlarmes, value)) return;

                _comandoListaDeAlarmes = value;
                OnPropertyChanged();
            }
        }

        private ICommand _comandoInformacaoSistema;
        public ICommand ComandoInformacaoSistema
        {
            get => _comandoInformacaoSistema;
            set
            {
                // As in the other setters, a repeated assignment of the same command is ignored.
                if (object.Equals(_comandoInformacaoSistema, value)) return;

                _comandoInformacaoSistema = value;
                OnPropertyChanged();
            }
        }

    }
}
