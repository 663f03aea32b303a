/*
 * Runs a configuration menu screen for a sprayer app configuration, identified by the input passed
 * at run start. On start it asks the bus for the current device session, loads that configuration
 * for the device, and caches the identities of its application entries. Three menu commands then
 * push other screens through the navigation controller. Each screen is built from an injected
 * factory and handed the cached identities, while the back command pops this screen.
 */
using System.Collections.Immutable;

using System.Windows.Input;

using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;


namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;

/// <summary>
/// Takes a sprayer configuration identity as input and hands no result back to the screen that
/// pushed it.
/// </summary>
public class ModeloApresentacaoTelaSelecaoMenuConfiguracao : PresentationModelBase<IdentidadeConfiguracaoAplicativoSprayer, Void>
{
    private readonly NavigationController navigationController;
    private readonly Bus bus;

    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacao;

    private readonly Factory<PresenterBase<Aplicativo.Sprayer.TelasGeraisDeConfiguracao.ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental;

    /// <summary>
    /// Set only when the session query succeeds with no warnings; otherwise it keeps whatever value
    /// it already had.
    /// </summary>
    private IdentidadeDispositivo identidadeDispositivo;
    private IdentidadeConfiguracaoAplicativoSprayer identidadeConfiguracao;

    /// <summary>
    /// Starts as an empty array, so the menu buttons always have an array to pass even when loading
    /// in OnRunStarting returns early.
    /// </summary>
    private IdentidadeTipoControlador[] identidadesTiposControlador = [];
    public ModeloApresentacaoTelaSelecaoMenuConfiguracao(NavigationController navigationController, Bus bus, Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacao, Factory<PresenterBase<Aplicativo.Sprayer.TelasGeraisDeConfiguracao.ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa, Factory<PresenterBase<ModeloApresentacaoConfiguracaoControladorFluxoIncremental, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoControladorFluxoIncremental)
    {
        this.navigationController = navigationController;
        this.bus = bus;

        this.fabricaApresentacaoTelaSelecaoInstalacao = fabricaApresentacaoTelaSelecaoInstalacao;
        this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;
        this.fabricaApresentacaoConfiguracaoControladorFluxoIncremental = fabricaApresentacaoConfiguracaoControladorFluxoIncremental;


        // Every command is built with current-context synchronization, so its async handler
        // resumes on the calling context.
        ComandoVoltar = new SynchronizedCommand(async () =>
        {
            await navigationController.PopAsync(this).WithSync();

        }, SynchronizationBehavior.CurrentContext, true);

        BtnOpcaoInstalacao = new SynchronizedCommand(FuncaoBtnOpcaoInstalacao, SynchronizationBehavior.CurrentContext, true);
        BtnOpcaoOperacao = new SynchronizedCommand(FuncaoBtnOpcaoOperacao, SynchronizationBehavior.CurrentContext, true);
        BtnOpcaoManutencao = new SynchronizedCommand(FuncaoBtnOpcaoManutencao, SynchronizationBehavior.CurrentContext, true);
    }

    /// <summary>
    /// Each command property raises PropertyChanged only when the new value differs from the stored
    /// one, so reassigning the same command does not notify the view.
    /// </summary>
    public ICommand ComandoVoltar
    {
        get;
        set
        {
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged("ComandoVoltar");
        }
    }

    public ICommand BtnOpcaoInstalacao
    {
        get;
        set
        {
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged("BtnOpcaoInstalacao");
        }
    }

    public ICommand BtnOpcaoOperacao
    {
        get;
        set
        {
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged("BtnOpcaoOperacao");
        }
    }

    public ICommand BtnOpcaoManutencao
    {
        get;
        set
        {
            if (Equals(field, value)) return;

            field = value;

            OnPropertyChanged("BtnOpcaoManutencao");
        }
    }





    protected override async Task OnRunStarting(IdentidadeConfiguracaoAplicativoSprayer input)
    {
        // The session is queried before the configuration is read, because the device identity it
        // supplies is needed by the repository call below.
        var consulta = await bus.Send(new Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.ObterSessaoDoDispositivo()).WithSync();

        identidadeConfiguracao = input;

        // A session is accepted only when TryGetValue succeeds and its warnings equal Nenhum; any
        // other warning leaves the device identity unchanged.
        if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) && avisosSessaoDoDispositivo == Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.AvisosSessaoDoDispositivo.Nenhum)
        {
            identidadeDispositivo = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;
        }

        // The device identity is passed with the null-forgiving operator, so it is sent even when
        // the session branch above did not set it.
        var obterConfig = await Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos.RepositorioConfiguracaoAplicativoSprayer.Obter(bus, identidadeDispositivo!, identidadeConfiguracao).WithSync();

        // On failure the warning is discarded and the method returns, leaving the identity array
        // as it was (empty on first run).
        if (!obterConfig.TryGetValue(out var configuracaoAplicativo, out var aviso))
        {
            return;
        }
     
        // Keeps only each application entry's Identidade, in the order the collection lists them.
        identidadesTiposControlador = configuracaoAplicativo.ColecaoConfiguracaoAplicativoAplicacao.ListarConfiguracaoAplicativoAplicacao().Select(x => x.Identidade).ToArray();


    }


    private async Task FuncaoBtnOpcaoInstalacao()
    {
        // The installation menu receives the full identity array.
        await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacao.Create(),identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnOpcaoOperacao()
    {
        // The fixed-rate dose screen also receives the full array.
        await navigationController.PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(), identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnOpcaoManutencao()
    {
        // Passes the first identity whose application type is Pulverizacao; for example, with
        // entries [other, spray1, spray2] it passes spray1. If none matches, a newly constructed
        // IdentidadeTipoControlador is passed instead of null.
        await navigationController.PushAsync(fabricaApresentacaoConfiguracaoControladorFluxoIncremental.Create(),identidadesTiposControlador.FirstOrDefault(x=> x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao,new IdentidadeTipoControlador())).WithSync();
    }



}
