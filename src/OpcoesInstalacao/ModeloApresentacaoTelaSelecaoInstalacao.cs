/*
 * Backs an installation screen with a back command and commands for six configuration pages. At
 * run start the caller supplies an application identity and an array of controller-type
 * identities; the array replaces the two-entry default set in the constructor. The sections page
 * receives that array whole, while the operator page gets only its spraying entry. Each command
 * asks its factory for a new presenter on every press. The commands are exposed through
 * change-notifying properties, but only the constructor assigns them.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Configuracao.Veiculo;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.OpcoesInstalacao
{
    /// <summary>
    /// The input is the pair read in OnRunStarting, and the output type is Void.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoInstalacao : PresentationModelBase<Tuple<IdentidadeAplicativo, IdentidadeTipoControlador[]>, Void>
    {
        private readonly NavigationController navigationController;
        /// <summary>
        /// Factories are stored rather than presenters, and each command calls Create when pressed,
        /// so this model keeps no reference to any presenter it pushes.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoVeiculoVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoVeiculoVeiculo;
        private readonly Factory<PresenterBase<TelasMenus.ModeloApresentacaoTelaSelecaoMenuGps, Void, Void>> fabricaApresentacaoTelaSelecaoConfiguracaoGps;
        /// <summary>
        /// The operator factory is the only one whose presenter takes a single
        /// IdentidadeTipoControlador, and the sections factory is the only one taking the whole
        /// array; the other four take Void.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoOperador, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoDoOperador;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfigurarTanquePonteHVeiculoGuia, Void, Void>> fabricaApresentacaoConfigurarTanque;
        private IdentidadeAplicativo identidadeAplicativo;
        /// <summary>
        /// The commands read this field when pressed, not when they are built, so they see the
        /// array set by OnRunStarting even though they were created earlier.
        /// </summary>
        private IdentidadeTipoControlador[] identidadesTiposControlador;
        /// <summary>
        /// These are backing fields for the command properties, and each property raises
        /// PropertyChanged only when a different command is assigned.
        /// </summary>
        private ICommand comandoVoltar;
        private ICommand btnConfigVeiculo;
        private ICommand btnConfigGps;
        private ICommand btnConfigSecoes;
        private ICommand btnConfigBarraDeLuz;
        private ICommand btnConfigTanque;
        private ICommand btnConfigAplicativo;

        public ModeloApresentacaoTelaSelecaoInstalacao(NavigationController navigationController, Factory<PresenterBase<ModeloApresentacaoConfiguracaoVeiculoVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoVeiculoVeiculo,
            Factory<PresenterBase<TelasMenus.ModeloApresentacaoTelaSelecaoMenuGps, Void, Void>> fabricaApresentacaoTelaSelecaoConfiguracaoGps,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoOperador, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoDoOperador,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao,
            Factory<PresenterBase<ModeloApresentacaoConfigurarTanquePonteHVeiculoGuia, Void, Void>> fabricaApresentacaoConfigurarTanque)
        {
            this.navigationController = navigationController;
            this.fabricaApresentacaoConfiguracaoVeiculoVeiculo = fabricaApresentacaoConfiguracaoVeiculoVeiculo;
            this.fabricaApresentacaoTelaSelecaoConfiguracaoGps = fabricaApresentacaoTelaSelecaoConfiguracaoGps;
            this.fabricaApresentacaoConfiguracaoDoOperador = fabricaApresentacaoConfiguracaoDoOperador;
            this.fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo = fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo;
            this.fabricaApresentacaoConfiguracaoSecao = fabricaApresentacaoConfiguracaoSecao;
            this.fabricaApresentacaoConfigurarTanque = fabricaApresentacaoConfigurarTanque;

            ComandoVoltar = new SynchronizedCommand(Voltar);
            BtnConfigVeiculo = new SynchronizedCommand(FuncaoBtnConfigVeiculo);
            BtnConfigGps = new SynchronizedCommand(FuncaoBtnConfigGps);
            BtnConfigSecoes = new SynchronizedCommand(FuncaoBtnConfigSecoes);
            BtnConfigBarraDeLuz = new SynchronizedCommand(FuncaoBtnConfigBarraDeLuz);
            BtnConfigTanque = new SynchronizedCommand(FuncaoBtnConfigTanque);
            BtnConfigAplicativo = new SynchronizedCommand(FuncaoBtnConfigAplicativo);
            // This default-constructed identity is kept until OnRunStarting supplies the caller's.
            identidadeAplicativo = new IdentidadeAplicativo();
            // Defaults used until OnRunStarting replaces them: index 0 is the vehicle controller
            // type and index 1 the spraying one. The operator command takes the spraying entry, so
            // any array placed here needs one.
            identidadesTiposControlador = new IdentidadeTipoControlador[2];

            identidadesTiposControlador[0] = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Veiculo, 1);
            identidadesTiposControlador[1] = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Pulverizacao, 2);
        }

        /// <summary>
        /// The static Equals(a, b) treats two nulls or the same instance as equal, so assigning the
        /// current command again returns early and fires no PropertyChanged; every command property
        /// below uses the same guard.
        /// </summary>
        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                if (Equals(comandoVoltar, value))
                    return;
                comandoVoltar = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigVeiculo
        {
            get => btnConfigVeiculo;
            set
            {
                if (Equals(btnConfigVeiculo, value))
                    return;
                btnConfigVeiculo = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigGps
        {
            get => btnConfigGps;
            set
            {
                if (Equals(btnConfigGps, value))
                    return;
                btnConfigGps = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigSecoes
        {
            get => btnConfigSecoes;
            set
            {
                if (Equals(btnConfigSecoes, value))
                    return;
                btnConfigSecoes = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigBarraDeLuz
        {
            get => btnConfigBarraDeLuz;
            set
            {
                if (Equals(btnConfigBarraDeLuz, value))
                    return;
                btnConfigBarraDeLuz = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigTanque
        {
            get => btnConfigTanque;
            set
            {
                if (Equals(btnConfigTanque, value))
                    return;
                btnConfigTanque = value;
                OnPropertyChanged();
            }
        }

        public ICommand BtnConfigAplicativo
        {
            get => btnConfigAplicativo;
            set
            {
                if (Equals(btnConfigAplicativo, value))
                    return;
                btnConfigAplicativo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null tuple throws when Item1 is read, which leaves both fields unchanged; a null Item2
        /// is stored without any check.
        /// </summary>
        protected override Task OnRunStarting(Tuple<IdentidadeAplicativo, IdentidadeTipoControlador[]> input)
        {
            // Replaces the constructor defaults with the caller's values. The array is stored as
            // given, so the operator command later looks for the spraying entry in whatever the
            // caller passed; an array without one makes that command throw.
            identidadeAplicativo = input.Item1;
            // The caller's array itself is kept, not a copy, so any later change the caller makes
            // to its elements is seen by the operator and sections commands when they are pressed.
            identidadesTiposControlador = input.Item2;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every command here awaits its navigation task through WithSync inside an async void
        /// method, so the method itself returns at the first await that has not yet completed.
        /// </summary>
        private async void Voltar() => await navigationController.PopAsync(this).WithSync();

        /// <summary>
        /// Create runs on each press, so a second tap pushes a second vehicle presenter rather than
        /// reusing the first.
        /// </summary>
        private async void FuncaoBtnConfigVeiculo() => await navigationController.PushAsync<ModeloApresentacaoConfiguracaoVeiculoVeiculo>(fabricaApresentacaoConfiguracaoVeiculoVeiculo.Create()).WithSync();

        /// <summary>
        /// Opens the GPS menu, which takes no input.
        /// </summary>
        private async void FuncaoBtnConfigGps() => await navigationController.PushAsync<TelasMenus.ModeloApresentacaoTelaSelecaoMenuGps>(fabricaApresentacaoTelaSelecaoConfiguracaoGps.Create()).WithSync();

        /// <summary>
        /// Opens the operator page, handing it the spraying controller type.
        /// </summary>
        private async void FuncaoBtnConfigAplicativo() => await navigationController.PushAsync<ModeloApresentacaoConfiguracaoDoOperador, IdentidadeTipoControlador>(fabricaApresentacaoConfiguracaoDoOperador.Create(), identidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao)).WithSync();

        private async void FuncaoBtnConfigBarraDeLuz() => await navigationController.PushAsync<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>(fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo.Create()).WithSync();

        /// <summary>
        /// Hands over the whole array rather than picking one entry as the operator command does;
        /// if it is pressed before OnRunStarting, the array holds both default entries, vehicle and
        /// spraying.
        /// </summary>
        private async void FuncaoBtnConfigSecoes() => await navigationController.PushAsync<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[]>(fabricaApresentacaoConfiguracaoSecao.Create(), identidadesTiposControlador).WithSync();

        /// <summary>
        /// This push uses a single type argument, so unlike the sections and operator pages,
        /// nothing from identidadesTiposControlador reaches the tank page.
        /// </summary>
        private async void FuncaoBtnConfigTanque() => await navigationController.PushAsync<ModeloApresentacaoConfigurarTanquePonteHVeiculoGuia>(fabricaApresentacaoConfigurarTanque.Create()).WithSync();
    }
}
