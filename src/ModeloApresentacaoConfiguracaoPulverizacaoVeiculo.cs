/*
 * Shared base class for the sprayer configuration presenters: it passes the vehicle and spray
 * controllers on to ModeloApresentacaoConfiguracao and keeps both as public properties. It fixes
 * the app identity to Sprayer for the subclasses and provides FuncaoVoltar, which the subclasses
 * call after their navigation screen returns.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer;

/// <summary>
/// Passes null for the last two parameters of ModeloApresentacaoConfiguracao; only the two
/// controllers and the shared services are supplied.
/// </summary>
public abstract class ModeloApresentacaoConfiguracaoPulverizacaoVeiculo(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext,
        NavigationController navigationController,
        MonitorDispositivos monitorDispositivos,
        ModeloAplicacaoControladorVeiculo modeloAplicacaoControladorVeiculo,
        ModeloAplicacaoControladorPulverizacao modeloAplicacaoControladorPulv)
    : ModeloApresentacaoConfiguracao(
        bus,
        messageDialog,
        synchronizationContext,
        navigationController,
        monitorDispositivos,
        modeloAplicacaoControladorVeiculo,
        modeloAplicacaoControladorPulv,
        null,
        null)
{
    public ModeloAplicacaoControladorPulverizacao ModeloAplicacaoControladorPulv { get; } = modeloAplicacaoControladorPulv;
    public ModeloAplicacaoControladorVeiculo ModeloAplicacaoControladorVeiculo { get; } = modeloAplicacaoControladorVeiculo;
    /// <summary>
    /// Read on each access from FabricaIdentidadeAplicativo; subclasses pair it with their own
    /// configuration number.
    /// </summary>
    protected IdentidadeAplicativo IdentidadeAplicativo => FabricaIdentidadeAplicativo.Sprayer;

    /// <summary>
    /// Runs the finalize command with a null parameter, then stops the device monitor, and only
    /// then pops this presenter, so the screen closes after both steps.
    /// </summary>
    public async Task FuncaoVoltar()
    {
        this.ComandoFinalizar.Execute(null);
        this.MonitorDispositivos.Parar();

        await this.NavigationController.PopAsync<SessaoDoDispositivo>(this).WithSync();
    }

}
