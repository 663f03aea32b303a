/*
 * Runs the sprayer application on a base application model that takes six vehicle-spraying
 * configuration presenter factories, and holds the sprayer device-application record being worked
 * on. When a run starts, the base start logic finishes first, then the record is fetched or
 * initialized through the bus for the session's device. On success its default configuration is
 * handed to the base configuration setup; on failure an error dialog is shown and the view
 * navigates back.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo;
namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer
{
    public abstract class AplicativoSprayer<TConfig0,TConfig1,TConfig2,TConfig3,TConfig4,TConfig5> : ModeloApresentacaoAplicativo<TConfig0,TConfig1,TConfig2,TConfig3,TConfig4,TConfig5> where TConfig0 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo where TConfig1 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo where TConfig2 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo where TConfig3 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo where TConfig4 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo where TConfig5 : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo
    {
        #region InicializarConfiguracaoPadrao

        /// <summary>
        /// Identifies this application as the sprayer to the base model.
        /// </summary>
        public override IdentidadeAplicativo IdentidadeAplicativo => FabricaIdentidadeAplicativo.Sprayer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DispositivoAplicativo<ParametrosAplicativoSprayer> dispositivoAplicativo;
        /// <summary>
        /// Starts as an empty instance from the constructor and is replaced by the loaded record in
        /// InicializarConfiguracaoPadrao.
        /// </summary>
        public DispositivoAplicativo<ParametrosAplicativoSprayer> DispositivoAplicativo
        {
            get => dispositivoAplicativo;
            set
            {
                // Setting a value equal by == to the current one skips both assignment and the
                // change notification.
                if (dispositivoAplicativo==value)
                    return;
                dispositivoAplicativo = value;
                OnPropertyChanged(nameof(this.DispositivoAplicativo));
            }
        }

        protected AplicativoSprayer(Bus bus ,MessageDialog messageDialog,SynchronizationContext synchronizationContext,NavigationController navigationController, Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0, Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1, Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2, Factory<PresenterBase<TConfig3, SessaoDoDispositivo, Void>> fabrica3, Factory<PresenterBase<TConfig4, SessaoDoDispositivo, Void>> fabrica4, Factory<PresenterBase<TConfig5, SessaoDoDispositivo, Void>> fabrica5) : base(bus, messageDialog, synchronizationContext, navigationController, fabrica0, fabrica1, fabrica2, fabrica3, fabrica4, fabrica5)
        {
            this.DispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSprayer>();
        }

        public async Task InicializarConfiguracaoPadrao()
        {
            // The session's device identity is passed for both identity arguments, so the record
            // is looked up or created for that same device.
            var resultDispositivoAplicativo=await RepositorioDispositivoAplicativoSprayer.ObterOuInicializar(Bus,SessaoDoDispositivo.Identidade.IdentidadeDispositivo,SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();
            // The result yields either the record or its warnings, which become the dialog text
            // below.
            if(!resultDispositivoAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSprayer> dispositivoAplicativo,out AvisosDispositivoAplicativo avisos))
            {
                await MessageDialog.ShowAsync("Dispositivo Aplicativo Nao Cadastrado",avisos.ToString(),EventLevel.Error).WithSync();
                // Leaves the view when no record exists; the early return keeps the current record
                // and configuration untouched.
                await VoltarComBackButtonPress().WithSync();
                return;
            }
            else
            {
                // Must be assigned before the next line, which reads the default configuration
                // through this property rather than the local.
                this.DispositivoAplicativo = dispositivoAplicativo;
                await InicializarConfiguracao(DispositivoAplicativo.ConfiguracaoPadrao.Valor).WithSync();
            }
        }
        protected override async Task OnRunStarting(Void input)
        {
            // Base start logic completes before the record is loaded, so SessaoDoDispositivo and
            // Bus are read only after the base run start.
            await base.OnRunStarting(input).WithSync();
            await this.InicializarConfiguracaoPadrao().WithSync();
        }
        #endregion
    }
}
