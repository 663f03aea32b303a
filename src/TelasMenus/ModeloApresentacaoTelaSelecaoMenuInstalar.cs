/*
 * Install menu that receives an application identity and an array of controller type identities as
 * a tuple and stores them on start. Its buttons forward the whole controller array to the
 * installation and fixed-rate dose screens. Maintenance gets only the spraying controller entry,
 * and the data menu is opened with no input. Commands are built once in the constructor and
 * exposed through properties that notify on change. Defaults of a new application identity and an
 * empty array give the buttons a value to send before a run starts.
 */
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;

public class ModeloApresentacaoTelaSelecaoMenuInstalar : PresentationModelBase<Tuple<IdentidadeAplicativo, IdentidadeTipoControlador[]>, Void>
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacao;
    private readonly Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa;
    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuDados, Void, Void>> fabricaApresentacaoTelaSelecaoDados;
    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoManutencao;
    private ICommand _comandoVoltar;
    private ICommand _btnOpcaoInstalacao;
    private ICommand _btnOpcaoOperacao;
    private ICommand _btnOpcaoManutencao;
    private ICommand _btnOpcaoDados;

    private IdentidadeAplicativo identidadeAplicativo = new();
    /// <summary>
    /// An empty array by default lets the maintenance lookup return its fallback instead of failing
    /// before OnRunStarting runs.
    /// </summary>
    private IdentidadeTipoControlador[] identidadesTiposControlador = Array.Empty<IdentidadeTipoControlador>();

    public ModeloApresentacaoTelaSelecaoMenuInstalar(
                NavigationController navigationController,
                Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacao,
                Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa,
                Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuDados, Void, Void>> fabricaApresentacaoTelaSelecaoDados,
                Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoManutencao)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoTelaSelecaoInstalacao = fabricaApresentacaoTelaSelecaoInstalacao;
        this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;
        this.fabricaApresentacaoTelaSelecaoDados = fabricaApresentacaoTelaSelecaoDados;
        this.fabricaApresentacaoTelaSelecaoManutencao = fabricaApresentacaoTelaSelecaoManutencao;

        ComandoVoltar = new SynchronizedCommand(async () => { await navigationController.PopAsync(this); }, synchronization: SynchronizationBehavior.CancelRequest);
        BtnOpcaoInstalacao = new SynchronizedCommand(FuncaoBtnOpcaoInstalacao, synchronization: SynchronizationBehavior.CancelRequest);
        BtnOpcaoOperacao = new SynchronizedCommand(FuncaoBtnOpcaoOperacao, synchronization: SynchronizationBehavior.CancelRequest);
        BtnOpcaoManutencao = new SynchronizedCommand(FuncaoBtnOpcaoManutencao, synchronization: SynchronizationBehavior.CancelRequest);
        BtnOpcaoDados = new SynchronizedCommand(FuncaoBtnOpcaoDados, synchronization: SynchronizationBehavior.CancelRequest);
    }

    /// <summary>
    /// Each command setter returns early when the same instance is assigned and notifies only on a
    /// real change; the constructor is the only place shown that sets these.
    /// </summary>
    public ICommand ComandoVoltar { get => _comandoVoltar; set { if (Equals(_comandoVoltar, value)) { return; } _comandoVoltar = value; OnPropertyChanged(); } }

    public ICommand BtnOpcaoInstalacao { get => _btnOpcaoInstalacao; set { if (Equals(_btnOpcaoInstalacao, value)) { return; } _btnOpcaoInstalacao = value; OnPropertyChanged(); } }

    public ICommand BtnOpcaoOperacao { get => _btnOpcaoOperacao; set { if (Equals(_btnOpcaoOperacao, value)) { return; } _btnOpcaoOperacao = value; OnPropertyChanged(); } }

    public ICommand BtnOpcaoManutencao { get => _btnOpcaoManutencao; set { if (Equals(_btnOpcaoManutencao, value)) { return; } _btnOpcaoManutencao = value; OnPropertyChanged(); } }

    public ICommand BtnOpcaoDados { get => _btnOpcaoDados; set { if (Equals(_btnOpcaoDados, value)) { return; } _btnOpcaoDados = value; OnPropertyChanged(); } }

    /// <summary>
    /// The tuple must be non-null because both items are read directly. A null Item2 would replace
    /// the empty default, and the maintenance lookup would then fail.
    /// </summary>
    protected override Task OnRunStarting(Tuple<IdentidadeAplicativo, IdentidadeTipoControlador[]> input)
    {
        identidadeAplicativo = input.Item1;
        identidadesTiposControlador = input.Item2;
        return Task.CompletedTask;
    }

    private async Task FuncaoBtnOpcaoInstalacao()
    {
        // The same array reference received on start is passed on, so the installation screen sees
        // exactly what this menu was given.
        await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacao.Create(), identidadesTiposControlador);
    }

    private async Task FuncaoBtnOpcaoOperacao()
    {
        await navigationController.PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(), identidadesTiposControlador);
    }

    private async Task FuncaoBtnOpcaoManutencao()
    {
        // The first entry whose application type is spraying is sent; with none, a new default
        // instance is sent. For example, an array holding only a non-spraying controller sends
        // that default instance, and two spraying entries send the first one.
        await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoManutencao.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador()));
    }

    private async Task FuncaoBtnOpcaoDados()
    {
        // The data menu takes no input and is pushed without an argument.
        await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoDados.Create());
    }
}
