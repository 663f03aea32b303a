/*
 * Sets up the vehicle spraying configuration presentation model for the
 * ModeloAplicacaoControladorPulverizacaoPonteH and ModeloAplicacaoControladorVeiculoNenhum
 * controllers. It passes both to the base class and tags its configuration identity with the
 * PulverizacaoPonteH group.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Mathematics.Model;
using Solribex.Presentation.View;
using System.Threading;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoNenhum;

public class ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoNenhum : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo
{

	/// <summary>
	/// Every dependency goes to the base class unchanged, but the vehicle controller is passed
	/// before the spray controller, the reverse of the parameter order here.
	/// </summary>
	public ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoNenhum(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController, 
																MonitorDispositivos monitorDispositivos,
																ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulv,
		                                                        ModeloAplicacaoControladorVeiculoNenhum modeloAplicacaoControladorVeiculo)
		: base(bus, messageDialog, synchronizationContext, navigationController, monitorDispositivos, modeloAplicacaoControladorVeiculo, modeloAplicacaoControladorPulv)
	{
	}

	/// <summary>
	/// Each read builds a new identity from the inherited IdentidadeAplicativo and the
	/// PulverizacaoPonteH group, cast to ushort.
	/// </summary>
	protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new IdentidadeConfiguracaoAplicativo(this.IdentidadeAplicativo, (ushort)GrupoAplicativo.PulverizacaoPonteH);

}
