/*
 * Runs the operation menu screen, whose run takes no input. The back command pops this screen, and
 * the dose command pushes a fixed-rate dose presenter built from the injected factory. The
 * identity array handed to that presenter is built in the constructor and assigned nowhere else.
 * The dose screen therefore receives that same array on every press.
 */
using System;
using System.Threading.Tasks;
using Solribex;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Windows.Input;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus
{
    /// <summary>
    /// The run input is Void, so this model builds its identity list itself instead of receiving
    /// one the way the installation menu does.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoMenuOperacao
        : PresentationModelBase<Void,Void>
    {
        private readonly NavigationController navigationController;
        /// <summary>
        /// The dose presenter takes the identity array as input and has a nullable float as its
        /// result type. FuncaoBtnConfigDose awaits the push but reads no result from it.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa;
        private IdentidadeTipoControlador[] identidadesTiposControlador;
        private ICommand comandoVoltar;
        private ICommand comandoConfigDose;
        private ICommand comandoConfigTanque;
        private ICommand comandoTesteCalibracao;
        private ICommand comandoSimularTrabalho;
        private ICommand comandoListaDeAlarmes;

        public ModeloApresentacaoTelaSelecaoMenuOperacao(NavigationController navigationController,
            Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>>
                fabricaApresentacaoDoseTaxaFixa)
        {
            this.navigationController = navigationController;
            this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;

            ComandoVoltar = new SynchronizedCommand(async () => await navigationController.PopAsync(this).WithSync());
            ComandoConfigDose = new SynchronizedCommand(FuncaoBtnConfigDose);

            // Two entries, Pulverizacao then Veiculo, each built with 1 as the second constructor
            // argument. A new array is created per model instance, so each operation menu passes
            // its own array to the dose screen.
            identidadesTiposControlador = new IdentidadeTipoControlador[]
            {
                new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Pulverizacao, 1),
                new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Veiculo, 1),
            };
        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                // Assigning the same instance again returns without raising PropertyChanged. Every
                // command setter below behaves the same way.
                if (object.Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        public ICommand ComandoConfigDose
        {
            get => comandoConfigDose;
            set
            {
                if (object.Equals(comandoConfigDose, value)) return;
                comandoConfigDose = value;
                OnPropertyChanged(nameof(ComandoConfigDose));
            }
        }

        public ICommand ComandoConfigTanque
        {
            get => comandoConfigTanque;
            set
            {
                if (object.Equals(comandoConfigTanque, value)) return;
                comandoConfigTanque = value;
                OnPropertyChanged(nameof(ComandoConfigTanque));
            }
        }

        public ICommand ComandoTesteCalibracao
        {
            get => comandoTesteCalibracao;
            set
            {
                if (object.Equals(comandoTesteCalibracao, value)) return;
                comandoTesteCalibracao = value;
                OnPropertyChanged(nameof(ComandoTesteCalibracao));
            }
        }

        public ICommand ComandoSimularTrabalho
        {
            get => comandoSimularTrabalho;
            set
            {
                if (object.Equals(comandoSimularTrabalho, value)) return;
                comandoSimularTrabalho = value;
                OnPropertyChanged(nameof(ComandoSimularTrabalho));
            }
        }

        public ICommand ComandoListaDeAlarmes
        {
            get => comandoListaDeAlarmes;
            set
            {
                if (object.Equals(comandoListaDeAlarmes, value)) return;
                comandoListaDeAlarmes = value;
                OnPropertyChanged(nameof(ComandoListaDeAlarmes));
            }
        }

        /// <summary>
        /// A Void input carries nothing to store, so the constructor-built array stays in place and
        /// the task completes immediately.
        /// </summary>
        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The push's task goes back to the command, so a failure while opening the dose screen is
        /// observed by the command that invoked it.
        /// </summary>
        private async Task FuncaoBtnConfigDose() =>
          await navigationController
             .PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(),
                 identidadesTiposControlador).WithSync();



    }
}
