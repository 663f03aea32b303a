/*
 * Data menu screen with three commands: back pops it, the map command pushes the job map screen,
 * and the report command first pushes the job management screen. That screen returns a job
 * identity, and the report screen is pushed for it only when the identity is non-null. The
 * returned job is kept in a field and sent back to the management screen on the next report
 * request, so a previous choice is offered again. Every command is built with the CancelRequest
 * synchronization behavior.
 */
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;

public class ModeloApresentacaoTelaSelecaoMenuDados : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<PonteHVeiculoGuia.ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia, Void, Void>> fabricaApresentacaoMapaDoTrabalho;
    private readonly Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioDoTrabalho;
    private readonly Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho;

    /// <summary>
    /// Last job returned by the job management screen; null until a job is chosen.
    /// </summary>
    private IdentidadeTrabalho identidadeTrabalho;
    public ModeloApresentacaoTelaSelecaoMenuDados(
        NavigationController navigationController,
        Factory<PresenterBase<PonteHVeiculoGuia.ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia, Void, Void>> fabricaApresentacaoMapaDoTrabalho,
        Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioDoTrabalho,
        Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho)
    {
        this.navigationController = navigationController;
        this.fabricaTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho;
        ComandoVoltar = new SynchronizedCommand(async () => { await navigationController.PopAsync(this); }, synchronization: SynchronizationBehavior.CancelRequest);
        ComandoMapaDoTrabalho = new SynchronizedCommand(FuncaoMapaDoTrabalho, synchronization: SynchronizationBehavior.CancelRequest);
        ComandoRelatorioDoTrabalho = new SynchronizedCommand(FuncaoRelatorioDoTrabalho, synchronization: SynchronizationBehavior.CancelRequest);
        this.fabricaApresentacaoMapaDoTrabalho = fabricaApresentacaoMapaDoTrabalho;
        this.fabricaApresentacaoRelatorioDoTrabalho = fabricaApresentacaoRelatorioDoTrabalho;
    }

    public ICommand ComandoVoltar { get; }

    public ICommand ComandoMapaDoTrabalho { get; }

    public ICommand ComandoRelatorioDoTrabalho { get; }

    /// <summary>
    /// Nothing is loaded on start; the screen acts only through its commands.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The command gets the navigation task back, so it sees repeats while it runs and observes
    /// a failure.
    /// </summary>
    private async Task FuncaoMapaDoTrabalho()
    {
        await navigationController.PushAsync(fabricaApresentacaoMapaDoTrabalho.Create());
    }

    private async Task FuncaoRelatorioDoTrabalho()
    {
        // The field is overwritten even when null comes back, so leaving the management screen
        // without a job clears the remembered one. The report step below is then skipped.
        identidadeTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), identidadeTrabalho);
        if (identidadeTrabalho != null)
        {
            await navigationController.PushAsync(fabricaApresentacaoRelatorioDoTrabalho.Create(), identidadeTrabalho);
        }
    }
}
