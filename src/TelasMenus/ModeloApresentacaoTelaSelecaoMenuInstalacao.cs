/*
 * Runs the installation menu screen. Each button command builds a configuration presenter from its
 * injected factory and pushes it onto the navigation controller, and the back command pops this
 * screen. OnRunStarting stores the controller-type identities given as run input. The GPS-free
 * handlers for sections, tank and operator later forward that array, whole or filtered, so those
 * three commands depend on the run having started first. All commands are created in the
 * constructor and exposed through change-notifying properties for binding.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solribex.Maquina.Mensagens.ModuloControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Configuracao.Veiculo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus
{
    /// <summary>
    /// The first type argument, an identity array, is the input type that OnRunStarting receives.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoMenuInstalacao
        : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        /// <summary>
        /// Shared by every command: the button handlers push child screens onto it and the back
        /// command pops this one.
        /// </summary>
        private readonly NavigationController navigationController;
        /// <summary>
        /// The second type argument of each factory is the input its pushed screen takes. The
        /// vehicle, GPS and light bar screens take Void. The operator screen takes a single
        /// identity. The section and tank screens take the whole identity array.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoVeiculoVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoVeiculoVeiculo;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuGps, Void, Void>> fabricaApresentacaoTelaSelecaoConfiguracaoGps;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoOperador, IdentidadeTipoControlador, Void>> fabricaApresentacaoSistemaConfiguracaoOperador;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, Void, Void>> fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoCapacidadeTanque, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfigurarTanque;
        /// <summary>
        /// Stays null until OnRunStarting assigns it. It is read only when the Aplicativo, Secoes
        /// or Tanque buttons are pressed.
        /// </summary>
        private IdentidadeTipoControlador[] identidadesTiposControlador;
        private ICommand comandoVoltar;
        private ICommand btnConfigVeiculo;
        private ICommand btnConfigGps;
        private ICommand btnConfigSecoes;
        private ICommand btnConfigBarraDeLuz;
        private ICommand btnConfigTanque;
        private ICommand btnConfigAplicativo;

        public ModeloApresentacaoTelaSelecaoMenuInstalacao(NavigationController navigationController,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoVeiculoVeiculo, Void, Void>>
                fabricaApresentacaoConfiguracaoVeiculoVeiculo,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuGps, Void, Void>>
                fabricaApresentacaoTelaSelecaoConfiguracaoGps,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoOperador, IdentidadeTipoControlador, Void>>
                fabricaApresentacaoSistemaConfiguracaoOperador,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, Void, Void>>
                fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>>
                fabricaApresentacaoConfiguracaoSecao,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoCapacidadeTanque, IdentidadeTipoControlador[], Void>>
                fabricaApresentacaoConfigurarTanque)
        {
            this.navigationController = navigationController;
            this.fabricaApresentacaoConfiguracaoVeiculoVeiculo = fabricaApresentacaoConfiguracaoVeiculoVeiculo;
            this.fabricaApresentacaoTelaSelecaoConfiguracaoGps = fabricaApresentacaoTelaSelecaoConfiguracaoGps;
            this.fabricaApresentacaoSistemaConfiguracaoOperador = fabricaApresentacaoSistemaConfiguracaoOperador;
            this.fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo = fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo;
            this.fabricaApresentacaoConfiguracaoSecao = fabricaApresentacaoConfiguracaoSecao;
            this.fabricaApresentacaoConfigurarTanque = fabricaApresentacaoConfigurarTanque;

            // A lambda is needed here because PopAsync takes this instance as an argument, while
            // the button handlers are parameterless methods passed directly.
            ComandoVoltar = new SynchronizedCommand(async () => await navigationController.PopAsync(this).WithSync());
            // Assigning through the properties rather than the fields raises PropertyChanged for
            // each command during construction.
            BtnConfigVeiculo = new SynchronizedCommand(FuncaoBtnConfigVeiculo);
            BtnConfigGps = new SynchronizedCommand(FuncaoBtnConfigGps);
            BtnConfigSecoes = new SynchronizedCommand(FuncaoBtnConfigSecoes);
            BtnConfigBarraDeLuz = new SynchronizedCommand(FuncaoBtnConfigBarraDeLuz);
            BtnConfigTanque = new SynchronizedCommand(FuncaoBtnConfigTanque);
            BtnConfigAplicativo = new SynchronizedCommand(FuncaoBtnConfigAplicativo);
        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                // Reassigning the same command instance returns early, so bindings get no
                // notification for a no-op. Every command setter in this class follows the same
                // pattern.
                if (object.Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        public ICommand BtnConfigVeiculo
        {
            get => btnConfigVeiculo;
            set
            {
                if (object.Equals(btnConfigVeiculo, value)) return;
                btnConfigVeiculo = value;
                OnPropertyChanged(nameof(BtnConfigVeiculo));
            }
        }

        public ICommand BtnConfigGps
        {
            get => btnConfigGps;
            set
            {
                if (object.Equals(btnConfigGps, value)) return;
                btnConfigGps = value;
                OnPropertyChanged(nameof(BtnConfigGps));
            }
        }

        public ICommand BtnConfigSecoes
        {
            get => btnConfigSecoes;
            set
            {
                if (object.Equals(btnConfigSecoes, value)) return;
                btnConfigSecoes = value;
                OnPropertyChanged(nameof(BtnConfigSecoes));
            }
        }

        public ICommand BtnConfigBarraDeLuz
        {
            get => btnConfigBarraDeLuz;
            set
            {
                if (object.Equals(btnConfigBarraDeLuz, value)) return;
                btnConfigBarraDeLuz = value;
                OnPropertyChanged(nameof(BtnConfigBarraDeLuz));
            }
        }

        public ICommand BtnConfigTanque
        {
            get => btnConfigTanque;
            set
            {
                if (object.Equals(btnConfigTanque, value)) return;
                btnConfigTanque = value;
                OnPropertyChanged(nameof(BtnConfigTanque));
            }
        }

        public ICommand BtnConfigAplicativo
        {
            get => btnConfigAplicativo;
            set
            {
                if (object.Equals(btnConfigAplicativo, value)) return;
                btnConfigAplicativo = value;
                OnPropertyChanged(nameof(BtnConfigAplicativo));
            }
        }

        /// <summary>
        /// This only stores the input and does no waiting, so an already completed task is
        /// returned. A null input is stored as is, and the Aplicativo handler would then throw from
        /// First when pressed.
        /// </summary>
        protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            identidadesTiposControlador = input;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The handlers return their task, so an exception thrown after the first await is
        /// returned to the command.
        /// </summary>
        private async Task FuncaoBtnConfigVeiculo() =>
            await navigationController
                .PushAsync(fabricaApresentacaoConfiguracaoVeiculoVeiculo.Create()).WithSync();

        /// <summary>
        /// Like the vehicle and light bar handlers, this pushes its screen with no input argument.
        /// </summary>
        private async Task FuncaoBtnConfigGps() =>
            await navigationController
                .PushAsync(fabricaApresentacaoTelaSelecaoConfiguracaoGps.Create()).WithSync();

        /// <summary>
        /// This passes one identity: the first whose application type is Pulverizacao. With input
        /// [Veiculo, Pulverizacao], the second entry is chosen. With no Pulverizacao entry, First
        /// throws InvalidOperationException after Create has already run, so a presenter is built
        /// but nothing is pushed.
        /// </summary>
        private async Task FuncaoBtnConfigAplicativo() =>
            await navigationController
                .PushAsync(fabricaApresentacaoSistemaConfiguracaoOperador.Create(),
                    identidadesTiposControlador.First(x =>
                        x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao))
                .WithSync();
        private async Task FuncaoBtnConfigBarraDeLuz() =>
            await navigationController
                .PushAsync(fabricaApresentacaoConfiguracaoBarraDeLuzVeiculo.Create()).WithSync();

        /// <summary>
        /// This forwards the stored array unfiltered, as the tank handler below does, so both
        /// screens receive the same array reference.
        /// </summary>
        private async Task FuncaoBtnConfigSecoes() =>
            await navigationController
                .PushAsync(fabricaApresentacaoConfiguracaoSecao.Create(),
                    identidadesTiposControlador).WithSync();

        private async Task FuncaoBtnConfigTanque() =>
            await navigationController
                .PushAsync(fabricaApresentacaoConfigurarTanque.Create(),
                    identidadesTiposControlador).WithSync();
    }
}
