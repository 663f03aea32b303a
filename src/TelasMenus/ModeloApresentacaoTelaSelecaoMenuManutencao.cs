/*
 * Maintenance menu that keeps the spraying controller type identity received on start. It offers a
 * back command that pops the screen and a valve command that pushes the incremental flow
 * controller configuration screen with that identity. Both commands are built in the constructor
 * with the CancelRequest synchronization behavior.
 */
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;

public class ModeloApresentacaoTelaSelecaoMenuManutencao : PresentationModelBase<IdentidadeTipoControlador, Void>
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental;
    /// <summary>
    /// A new default instance until OnRunStarting replaces it, so the valve command sends an empty
    /// identity if used before a run starts.
    /// </summary>
    private IdentidadeTipoControlador identidadeTipoControladorPulverizacao = new();
    public ModeloApresentacaoTelaSelecaoMenuManutencao(
        NavigationController navigationController,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoConfiguracaoControladorFluxoIncremental = fabricaApresentacaoConfiguracaoControladorFluxoIncremental;
        // The back command pops this screen from the navigation stack; it does not depend on the
        // stored identity.
        ComandoVoltar = new SynchronizedCommand(async () => { await navigationController.PopAsync(this); }, synchronization: SynchronizationBehavior.CancelRequest);
        ComandoConfigurarValvula = new SynchronizedCommand(FuncaoConfigurarValvula, synchronization: SynchronizationBehavior.CancelRequest);
    }

    public ICommand ComandoConfigurarValvula { get; }
    public ICommand ComandoVoltar { get; }

    protected override Task OnRunStarting(IdentidadeTipoControlador input)
    {
        // The value is stored without checks; the install menu that opens this screen sends the
        // spraying entry or a default instance.
        identidadeTipoControladorPulverizacao = input;
        return Task.CompletedTask;
    }
    /// <summary>
    /// The command gets the navigation task, so a failure while pushing the valve setup screen
    /// is observed by it.
    /// </summary>
    private async Task FuncaoConfigurarValvula()
    {
        await navigationController.PushAsync(fabricaApresentacaoConfiguracaoControladorFluxoIncremental.Create(), identidadeTipoControladorPulverizacao);
    }
}
