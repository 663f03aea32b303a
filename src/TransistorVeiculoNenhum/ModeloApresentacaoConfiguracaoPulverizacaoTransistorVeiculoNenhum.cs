/*
 * Specializes the vehicle sprayer configuration presentation model for one controller pairing. The
 * constructor forwards its services and both controllers to the base, and the identity override
 * tags the configuration with the PulverizacaoTransistorVeiculoNenhum type.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Presentation.View;
using System.Threading;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoNenhum
{
    public class ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo
    {
        /// <summary>
        /// The base takes the vehicle controller before the spray controller, the reverse of this
        /// constructor's parameter order, so keep that order when changing the base call.
        /// </summary>
        public ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorPulverizacaoTransistor modeloAplicacaoControladorPulv, ModeloAplicacaoControladorVeiculoNenhum modeloAplicacaoControladorVeiculo) : base(bus, messageDialog, synchronizationContext, navigationController, monitorDispositivos, modeloAplicacaoControladorVeiculo, modeloAplicacaoControladorPulv)
        {

        }

        /// <summary>
        /// Builds a new identity on every read, pairing the inherited IdentidadeAplicativo with
        /// this pairing's configuration type.
        /// </summary>
        protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo =>
            new IdentidadeConfiguracaoAplicativo(IdentidadeAplicativo, TipoConfiguracaoAplicativo.PulverizacaoTransistorVeiculoNenhum);
    }
}
