/*
 * Shows the alarm records of one job as a paged, filterable and sortable list. When the run
 * starts, it asks the bus for the device session and loads full and summarized alarm records for
 * the spraying and vehicle application types into a master list, newest first. That list is then
 * sliced into PaginacaoAlarmes for the view. It then registers four bus event handlers that put
 * new alarms at the top of the master list and refresh the page. Their registrations are kept
 * together so they are released on dispose or replaced when the run starts again. The paging
 * commands only change CurrentPage, and its setter recomputes the visible page.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;

/// <summary>
/// Takes the job identity as run input and produces no output; all state lives in the master list,
/// the page slice and the paging and sort fields below.
/// </summary>
public class ModeloApresentacaoListaDeAlarmes : PresentationModelBase<IdentidadeTrabalho, Void>
{
    private readonly NavigationController navigationController;
    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;
    /// <summary>
    /// Holds the bus event registrations made in OnRunStarting; null until the first successful run
    /// start.
    /// </summary>
    private DisposableContainer? disposable;
    /// <summary>
    /// Sort direction for SortColumnName; flipped when the same column is set again and reset to
    /// true for a new column.
    /// </summary>
    private bool sortAscending;
    private ICommand comandoNextPage;
    private ICommand comandoPreviousPage;
    private ICommand comandoFirstPage;
    private ICommand comandoLastPage;
    private ICommand comandoVoltar;
    /// <summary>
    /// Choices for the type filter; "---" is seeded first and LoadPagedItems treats it the same as
    /// null, meaning no filter. Alarm names are appended once each as records are loaded or arrive.
    /// </summary>
    public ObservableCollection<string> TiposDeAlarme { get; } = new ObservableCollection<string>
    {
        "---"
    };
    
    /// <summary>
    /// Page size used both to count pages and to slice the list, so changing it here changes both
    /// consistently.
    /// </summary>
    private readonly int itemsPerPage = 5;
    /// <summary>
    /// One-based page index; LoadPagedItems skips (CurrentPage - 1) * itemsPerPage items.
    /// </summary>
    private int currentPage = 1;
    private string sortColumnName = string.Empty;
    private string tipoDeAlarmeSelecionado;
    private int totalPages = 1;
    /// <summary>
    /// Master list of every loaded alarm, kept newest first unless a sort column reorders it;
    /// PaginacaoAlarmes is only ever a slice of it.
    /// </summary>
    private List<AlarmData> listTodasAlarmes = new List<AlarmData>();
    public ObservableCollection<AlarmData> PaginacaoAlarmes { get; } = new ObservableCollection<AlarmData>();

    public ModeloApresentacaoListaDeAlarmes(NavigationController navigationController, Bus bus, SynchronizationContext synchronizationContext)
    {
        this.navigationController = navigationController;
        this.bus = bus;
        this.synchronizationContext = synchronizationContext;
        
        // Back pops this model from the navigation stack; the other four commands only move
        // CurrentPage.
        ComandoVoltar = new SynchronizedCommand(async () => await navigationController.PopAsync(this));
        ComandoNextPage = new SynchronizedCommand(FuncaoNextPage);
        ComandoPreviousPage = new SynchronizedCommand(FuncaoPreviousPage);
        ComandoFirstPage = new SynchronizedCommand(FuncaoFirstPage);
        ComandoLastPage = new SynchronizedCommand(FuncaoLastPage);
    }

    public ICommand ComandoNextPage
    {
        get => comandoNextPage;
        set
        {
            if (Equals(comandoNextPage, value))
                return;
            comandoNextPage = value;
            OnPropertyChanged(nameof(ComandoNextPage));
        }
    }

    public ICommand ComandoPreviousPage
    {
        get => comandoPreviousPage;
        set
        {
            if (Equals(comandoPreviousPage, value))
                return;
            comandoPreviousPage = value;
            OnPropertyChanged(nameof(ComandoPreviousPage));
        }
    }

    public ICommand ComandoFirstPage
    {
        get => comandoFirstPage;
        set
        {
            if (Equals(comandoFirstPage, value))
                return;
            comandoFirstPage = value;
            OnPropertyChanged(nameof(ComandoFirstPage));
        }
    }

    public ICommand ComandoLastPage
    {
        get => comandoLastPage;
        set
        {
            if (Equals(comandoLastPage, value))
                return;
            comandoLastPage = value;
            OnPropertyChanged(nameof(ComandoLastPage));
        }
    }

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            if (Equals(comandoVoltar, value))
                return;
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    /// <summary>
    /// Setting a different page immediately rebuilds the visible slice; setting the same value does
    /// nothing, so no reload happens.
    /// </summary>
    public int CurrentPage
    {
        get => currentPage;
        set
        {
            if (currentPage == value)
                return;
            currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
            LoadPagedItems();
        }
    }

    /// <summary>
    /// Setting the current column again reverses the direction without raising a change
    /// notification. Setting a new column raises the notification and starts ascending. Either way
    /// the master list is reordered and the page is rebuilt.
    /// </summary>
    public string SortColumnName
    {
        get => sortColumnName;
        set
        {
            if (sortColumnName == value)
            {
                sortAscending = !sortAscending;
                SortPaginacaoAlarmes();
            }
            else
            {
                sortColumnName = value;
                OnPropertyChanged(nameof(SortColumnName));
                sortAscending = true;
                SortPaginacaoAlarmes();
            }
        }
    }
    
    /// <summary>
    /// Only stores the value and notifies; the filtered page is computed the next time
    /// LoadPagedItems runs, for example on a page change or an incoming alarm.
    /// </summary>
    public string TipoDeAlarmeSelecionado
    {
        get => tipoDeAlarmeSelecionado;
        set
        {
            if (string.Equals(tipoDeAlarmeSelecionado, value, StringComparison.Ordinal))
                return;

            tipoDeAlarmeSelecionado = value;
            OnPropertyChanged(nameof(TipoDeAlarmeSelecionado));
        }
    }

    /// <summary>
    /// Set by LoadPagedItems from the filtered count; the last-page and next-page commands read it
    /// as the upper bound.
    /// </summary>
    public int TotalPages
    {
        get => totalPages;
        set
        {
            if (totalPages == value)
                return;
            totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }

    /// <summary>
    /// Rebuilds PaginacaoAlarmes from the master list, filtered by alarm name unless the selection
    /// is null or "---". Example: 12 matching alarms give ceil(12 / 5) = 3 pages, and page 3 skips
    /// 10 items and takes the remaining 2.
    /// </summary>
    public void LoadPagedItems()
    {
        switch (TipoDeAlarmeSelecionado)
        {
            case null:
            case "---":
            {
                // Math.Max keeps at least one page, so an empty list reports 1 page rather than 0.
                TotalPages = Math.Max(1, (int)Math.Ceiling(listTodasAlarmes.Count / (double)itemsPerPage));
                var pagedResults = listTodasAlarmes
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                // The collection is cleared and refilled item by item rather than replaced,
                // because the property is get-only and the view stays bound to this instance.
                PaginacaoAlarmes.Clear();
                
                foreach (var item in pagedResults)
                    PaginacaoAlarmes.Add(item);
                break;
            }
            default:
            {
                // Exact name match against the selected type; ToArray lets the count and the slice
                // use the same filtered result.
                var filtrados = listTodasAlarmes.Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
                TotalPages = Math.Max(1, (int)Math.Ceiling(filtrados.Length / (double)itemsPerPage));
                var pagedResults = filtrados
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                PaginacaoAlarmes.Clear();
                
                foreach (var item in pagedResults)
                    PaginacaoAlarmes.Add(item);
                break;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The base class is disposed first, then the event registrations are released.
        base.Dispose(disposing);

        disposable?.Dispose();
    }

    protected override async Task OnRunStarting(IdentidadeTrabalho? input)
    {
        var consultaSessao = await bus.Send(new ObterSessaoDoDispositivo());
        
        // If the session query fails or no job identity was given, nothing is loaded and no
        // handlers are registered.
        if (!consultaSessao.TryGetValue(out var sessaoDoDispositivo, out var _) || input == null)
            return;

        await ObterAlarmes(
            sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            input,
            new[] { FabricaIdentidadeTipoAplicacao.Pulverizacao, FabricaIdentidadeTipoAplicacao.Veiculo }
        );

        // The first page is built before the event handlers are registered, so incoming alarms are
        // only merged into an already loaded list.
        LoadPagedItems();

        var registros = new DisposableContainer();
        
        registros.Add(
            bus.RegisterEventHandler<ApontamentoAlarmeAlterada<SensoresPulverizacao>>(
                FuncaoEventoApontamentoAlarmeAlterada));
        
        registros.Add(
            bus.RegisterEventHandler<ApontamentoAlarmeResumidoAlterada<SensoresPulverizacao>>(
                FuncaoEventoApontamentoAlarmeResumidoAlterada));
        
        registros.Add(
            bus.RegisterEventHandler<ApontamentoAlarmeAlterada<SensoresVeiculo>>(
                FuncaoEventoApontamentoAlarmeVeiculoAlterada));
        
        registros.Add(
            bus.RegisterEventHandler<ApontamentoAlarmeResumidoAlterada<SensoresVeiculo>>(
                FuncaoEventoApontamentoAlarmeResumidoVeiculoAlterada));
        
        // Any registrations from an earlier run are released before being replaced, so handlers
        // are not registered twice.
        disposable?.Dispose();

        disposable = registros;
    }

    /// <summary>
    /// Clears the master list, then for each application type adds full records (flag false) and
    /// summarized records (flag true). The combined list is reordered newest first through
    /// ParseDateTime.
    /// </summary>
    private async Task ObterAlarmes(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalho identidadeTrabalho, IdentidadeTipoAplicacao[] identidadesTipoAplicacao)
    {
        listTodasAlarmes.Clear();
        
        foreach (var identidadeTipoAplicacao in identidadesTipoAplicacao)
        {
            var comandoObterTodosAlarmes = new ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(
                identidadeDispositivo,
                new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao),
                0,
                int.MaxValue,
                false);

            var retornoObterTodosAlarmes = await bus.Send(comandoObterTodosAlarmes);

            // A failed query is skipped without error, and the warnings it returns are not used;
            // the loop still goes on to the summarized query and the next type.
            if (retornoObterTodosAlarmes.TryGetValue(out var alarmes, out var avisosObterTodosAlarmes))
            {
                if (alarmes.Itens.Length > 0)
                {
                    foreach (var apontamentoAlarme in alarmes.Itens)
                    {
                        listTodasAlarmes.Add(new AlarmData(apontamentoAlarme.Identidade.IdentidadeAlarme,
                            apontamentoAlarme.Identidade.DataHora.ToDateTime(),
                            false));

                        // [^1] is the record just added, so its name joins the filter choices only
                        // if it is not there yet.
                        if (!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                            TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                    }
                }
            }

            var comandoObterTodosAlarmesResumidos = new ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(
                identidadeDispositivo,
                new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao),
                0,
                int.MaxValue,
                false);

            var retornoObterTodosAlarmesResumidos = await bus.Send(comandoObterTodosAlarmesResumidos);

            if (retornoObterTodosAlarmesResumidos.TryGetValue(out var alarmesResumidos, out var avisosObterTodosAlarmesResumidos))
            {
                if (alarmesResumidos.Itens.Length > 0)
                {
                    foreach (var apontamentoAlarmeResumido in alarmesResumidos.Itens)
                    {
                        listTodasAlarmes.Add(new AlarmData(apontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
                            apontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(),
                            true));
                        
                        if (!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                            TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                    }
                }
            }

            // This runs inside the loop, so the list is re-sorted after each application type;
            // after the last pass all records are ordered newest first.
            listTodasAlarmes = listTodasAlarmes.OrderByDescending(ParseDateTime).ToList();
        }
    }

    /// <summary>
    /// Rebuilds a DateTime from the record's display strings for sorting. Date is split on '/' and
    /// read as day/month/year, and Time on ':' as hours:minutes:seconds, all parsed with the
    /// current culture. Text in any other shape makes the indexing or int.Parse throw.
    /// </summary>
    private DateTime ParseDateTime(AlarmData alarm)
    {
        var dateParts = alarm.Date.Split('/');
        var timeParts = alarm.Time.Split(':');
        return new DateTime(
            int.Parse(dateParts[2], CultureInfo.CurrentCulture),
            int.Parse(dateParts[1], CultureInfo.CurrentCulture),
            int.Parse(dateParts[0], CultureInfo.CurrentCulture),
            int.Parse(timeParts[0], CultureInfo.CurrentCulture),
            int.Parse(timeParts[1], CultureInfo.CurrentCulture),
            int.Parse(timeParts[2], CultureInfo.CurrentCulture)
        );
    }
    

    private void SortPaginacaoAlarmes()
    {
        // An empty column name means no sort was chosen, so the current order is kept.
        if (string.IsNullOrEmpty(SortColumnName))
            return;
            
        // The column is looked up by reflection on each item's runtime type, so SortColumnName
        // must match a public property name of AlarmData.
        listTodasAlarmes = sortAscending
            ? listTodasAlarmes.OrderBy(item => item.GetType().GetProperty(SortColumnName).GetValue(item)).ToList()
            : listTodasAlarmes.OrderByDescending(item => item.GetType().GetProperty(SortColumnName).GetValue(item)).ToList();
        
        // The master list is replaced by a new ordered list, so the page must be rebuilt to show
        // the new order.
        LoadPagedItems();
    }

    private async Task FuncaoEventoApontamentoAlarmeAlterada(ApontamentoAlarmeAlterada<SensoresPulverizacao> notification, CancellationToken cancellationToken)
    {
        // The list and the bound collections are changed only after switching to the UI
        // synchronization context, because bus events may arrive on another thread.
        await ContextSwitcher.SwitchTo(synchronizationContext);

        listTodasAlarmes.Insert(0, new AlarmData(
            notification.ApontamentoAlarme.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(),
            false));
            
        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        LoadPagedItems();
    }

    /// <summary>
    /// Same flow as the full-record handler, but the new entry is flagged as summarized.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeResumidoAlterada(ApontamentoAlarmeResumidoAlterada<SensoresPulverizacao> notification, CancellationToken cancellationToken)
    {
        await ContextSwitcher.SwitchTo(synchronizationContext);

        // Inserting at index 0 keeps the new alarm at the top of the newest-first order and on
        // page 1.
        listTodasAlarmes.Insert(0, new AlarmData(
            notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(),
            true));
            
        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        LoadPagedItems();
    }

    /// <summary>
    /// Vehicle counterpart of the spraying handler; records from both application types share the
    /// one master list.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeVeiculoAlterada(ApontamentoAlarmeAlterada<SensoresVeiculo> notification, CancellationToken cancellationToken)
    {
        await ContextSwitcher.SwitchTo(synchronizationContext);

        listTodasAlarmes.Insert(0, new AlarmData(
            notification.ApontamentoAlarme.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(),
            false));
            
        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        LoadPagedItems();
    }

    /// <summary>
    /// Vehicle counterpart of the summarized handler, also flagged true.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeResumidoVeiculoAlterada(ApontamentoAlarmeResumidoAlterada<SensoresVeiculo> notification, CancellationToken cancellationToken)
    {
        await ContextSwitcher.SwitchTo(synchronizationContext);

        listTodasAlarmes.Insert(0, new AlarmData(
            notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(),
            true));
            
        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        LoadPagedItems();
    }

    /// <summary>
    /// Guarded by TotalPages, so moving past the last page does nothing.
    /// </summary>
    private void FuncaoNextPage()
    {
        if (CurrentPage < TotalPages)
        {
            CurrentPage++;
        }
    }

    /// <summary>
    /// Guarded at 1, so the index never drops below the first page.
    /// </summary>
    private void FuncaoPreviousPage()
    {
        if (CurrentPage > 1)
        {
            CurrentPage--;
        }
    }

    private void FuncaoFirstPage()
    {
        CurrentPage = 1;
    }

    private void FuncaoLastPage()
    {
        // Jumps to the count from the last LoadPagedItems call; if that equals the current page,
        // the setter skips the reload.
        CurrentPage = TotalPages;
    }
}
