/*
 * Builds a paged, filterable, sortable list of alarms merged from two controllers, each of which
 * offers a full and a summarized alarm list. OnRunStarting subscribes to all four lists'
 * CollectionChanged events, fills listTodasAlarmes once through PopulateAlarms and shows the first
 * page, and OnRunFinishing removes those subscriptions. listTodasAlarmes is the master list that
 * new alarms, resets and sorting rewrite. LoadPagedItems then copies one page of it, optionally
 * filtered by alarm type, into PaginacaoAlarmes on the synchronization context. The page commands
 * and the CurrentPage setter move through the pages, and TiposDeAlarme collects each distinct
 * alarm name for the filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;

using Solribex;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

public class ModeloApresentacaoListaDeAlarmes : PresentationModelBase<Void, Void>
{
  private readonly NavigationController navigationController;
  private readonly SynchronizationContext synchronizationContext;
  private bool sortAscending = false;
  /// <summary>
  /// Page size used by every TotalPages and Skip/Take computation in LoadPagedItems.
  /// </summary>
  private readonly int itemsPerPage = 5;
  /// <summary>
  /// One-based: page 1 covers indexes 0 to 4 of the visible list.
  /// </summary>
  private int currentPage = 1;
  /// <summary>
  /// LoadPagedItems keeps this at 1 or more even when no alarm matches, so page 1 is always valid
  /// as both the first and the last page.
  /// </summary>
  private int totalPages = 1;
  private string sortColumnName = string.Empty;
  private ICommand? comandoVoltar;
  private ICommand? comandoProximaPagina;
  private ICommand? comandoPaginaAnterior;
  private ICommand? comandoPrimeiraPagina;
  private ICommand? comandoUltimaPagina;
  /// <summary>
  /// Master list of every alarm shown. PopulateAlarms, both CollectionChanged handlers and
  /// SortPaginacaoAlarmes change it, and LoadPagedItems only reads it.
  /// </summary>
  private List<AlarmData> listTodasAlarmes = new List<AlarmData>();
  private string? tipoDeAlarmeSelecionado;

  public ModeloApresentacaoListaDeAlarmes(
      NavigationController navigationController,
      SynchronizationContext synchronizationContext,
      ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
      ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia)
  {
    this.navigationController = navigationController;
    this.synchronizationContext = synchronizationContext;
    ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
    ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
    ComandoVoltar = new SynchronizedCommand(Voltar);
    ComandoNextPage = new SynchronizedCommand(FuncaoNextPage);
    ComandoPreviousPage = new SynchronizedCommand(FuncaoPreviousPage);
    ComandoFirstPage = new SynchronizedCommand(FuncaoFirstPage);
    ComandoLastPage = new SynchronizedCommand(FuncaoLastPage);
  }

  public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

  public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }

  /// <summary>
  /// Starts with "---", which LoadPagedItems treats like null, meaning no filter. Alarm names are
  /// appended once each, in the order they are first seen.
  /// </summary>
  public ObservableCollection<string> TiposDeAlarme { get; } = new ObservableCollection<string> { "---" };

  public ICommand? ComandoVoltar
  {
    get => comandoVoltar;
    set
    {
      if (comandoVoltar == value)
        return;

      comandoVoltar = value;
      OnPropertyChanged();
    }
  }

  public ICommand? ComandoNextPage
  {
    get => comandoProximaPagina;
    set
    {
      if (comandoProximaPagina == value)
        return;

      comandoProximaPagina = value;
      OnPropertyChanged();
    }
  }

  public ICommand? ComandoPreviousPage
  {
    get => comandoPaginaAnterior;
    set
    {
      if (comandoPaginaAnterior == value)
        return;

      comandoPaginaAnterior = value;
      OnPropertyChanged();
    }
  }

  public ICommand? ComandoFirstPage
  {
    get => comandoPrimeiraPagina;
    set
    {
      if (comandoPrimeiraPagina == value)
        return;

      comandoPrimeiraPagina = value;
      OnPropertyChanged();
    }
  }

  public ICommand? ComandoLastPage
  {
    get => comandoUltimaPagina;
    set
    {
      if (comandoUltimaPagina == value)
        return;

      comandoUltimaPagina = value;
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Changing the page starts LoadPagedItems at once without awaiting it. Setting the same page
  /// again refreshes nothing.
  /// </summary>
  public int CurrentPage
  {
    get => currentPage;
    set
    {
      if (currentPage == value)
        return;

      currentPage = value;
      OnPropertyChanged();
      LoadPagedItems();
    }
  }

  public ObservableCollection<AlarmData> PaginacaoAlarmes { get; } = new ObservableCollection<AlarmData>();

  /// <summary>
  /// Setting the same column again flips the direction without raising PropertyChanged, and a new
  /// column always starts ascending. For example, setting "Name" three times sorts ascending, then
  /// descending, then ascending again.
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
        return;
      }

      sortColumnName = value;
      OnPropertyChanged();
      sortAscending = true;
      SortPaginacaoAlarmes();
    }
  }

  /// <summary>
  /// Changing the filter only raises PropertyChanged. The shown page follows it on the next
  /// LoadPagedItems call, such as one from a page command or a collection change.
  /// </summary>
  public string? TipoDeAlarmeSelecionado
  {
    get => tipoDeAlarmeSelecionado;
    set
    {
      if (string.Equals(tipoDeAlarmeSelecionado, value, StringComparison.Ordinal))
        return;

      tipoDeAlarmeSelecionado = value;
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Only LoadPagedItems writes this. FuncaoNextPage and FuncaoLastPage read it as the upper bound.
  /// </summary>
  public int TotalPages
  {
    get => totalPages;
    set
    {
      if (totalPages == value)
        return;

      totalPages = value;
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Appends to listTodasAlarmes without clearing it first, and OnRunStarting calls it once after
  /// subscribing. The final sort parses Date and Time back with an exact pattern, so both must keep
  /// that format or ParseExact throws a FormatException.
  /// </summary>
  public void PopulateAlarms()
  {
    foreach (var apontamento in ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmes)
    {
      // Each source is prepended here; the merged list is ordered newest-first at the end.
      listTodasAlarmes.Insert(0, new AlarmData(apontamento.Identidade.IdentidadeAlarme, apontamento.Identidade.DataHora.ToDateTime(), false));
      // Checks index 0 because Insert(0, ...) has just put the new alarm there.
      if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
      {
        TiposDeAlarme.Add(listTodasAlarmes[0].Name);
      }
    }

    foreach (var apontamento in ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmesResumido)
    {
      // Summarized entries are flagged true, and the Reset handlers use this flag to tell which
      // kind of alarm to drop.
      listTodasAlarmes.Insert(0, new AlarmData(apontamento.Identidade.IdentidadeAlarme, apontamento.Identidade.DataHora.ToDateTime(), true));
      if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
      {
        TiposDeAlarme.Add(listTodasAlarmes[0].Name);
      }
    }

    foreach (var apontamento in ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmes)
    {
      listTodasAlarmes.Insert(0, new AlarmData(apontamento.Identidade.IdentidadeAlarme, apontamento.Identidade.DataHora.ToDateTime(), false));
      if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
      {
        TiposDeAlarme.Add(listTodasAlarmes[0].Name);
      }
    }

    foreach (var apontamento in ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido)
    {
      listTodasAlarmes.Insert(0, new AlarmData(apontamento.Identidade.IdentidadeAlarme, apontamento.Identidade.DataHora.ToDateTime(), true));
      if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
      {
        TiposDeAlarme.Add(listTodasAlarmes[0].Name);
      }
    }

    // Orders the four sources together by date and time, newest first, rather than by source.
    listTodasAlarmes = listTodasAlarmes.OrderByDescending(x => DateTime.ParseExact(x.Date + " " + x.Time, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)).ToList();
  }

  /// <summary>
  /// The page comes from the current filter: null or "---" pages through all alarms, and any other
  /// value pages only through alarms whose Name equals it exactly. For example, 12 alarms give
  /// TotalPages = ceil(12 / 5) = 3, and page 3 skips 10 and takes the remaining 2. With 0 alarms
  /// there is still 1 page, holding an empty collection.
  /// </summary>
  public async Task LoadPagedItems()
  {
    // Continues on the synchronization context given to the constructor, so PaginacaoAlarmes and
    // TotalPages are changed there whatever thread raised the triggering event.
    await ContextSwitcher.SwitchTo(synchronizationContext);

    switch (TipoDeAlarmeSelecionado)
    {
      case var s when s == "---":
      case null:
        // Paginação de todos os alarmes
        TotalPages = Math.Max(1, (int)Math.Ceiling((double)listTodasAlarmes.Count / itemsPerPage));

        // Atualiza a lista de alarmes com base na página atual
        var alarmDatas = listTodasAlarmes.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
        // Clears before adding, so the collection holds only the current page, at most
        // itemsPerPage items.
        PaginacaoAlarmes.Clear();

        foreach (var alarmData in alarmDatas)
        {
          PaginacaoAlarmes.Add(alarmData);
        }
        break;
      default:
        // Filtragem dos alarmes pelo tipo selecionado
        var filteredAlarmes = listTodasAlarmes.Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();

        // Atualização da paginação com base nos alarmes filtrados
        TotalPages = Math.Max(1, (int)Math.Ceiling((double)filteredAlarmes.Length / itemsPerPage));

        // Atualiza a lista de alarmes com base na página atual
        alarmDatas = filteredAlarmes.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
        PaginacaoAlarmes.Clear();

        foreach (var alarmData in alarmDatas)
        {
          PaginacaoAlarmes.Add(alarmData);
        }
        break;
    }
  }

  /// <summary>
  /// Removes the same four handlers that OnRunStarting adds, so later changes to the controllers'
  /// lists no longer reach this model.
  /// </summary>
  protected override Task OnRunFinishing()
  {
    base.OnRunFinishing();
    ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmes.CollectionChanged -= ListBibliotecaAlarme_CollectionChanged;
    ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmesResumido.CollectionChanged -= ListBibliotecaAlarmeResumido_CollectionChanged;
    ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmes.CollectionChanged -= ListBibliotecaAlarme_CollectionChanged;
    ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido.CollectionChanged -= ListBibliotecaAlarmeResumido_CollectionChanged;
    return Task.CompletedTask;
  }

  /// <summary>
  /// Both full lists share one handler and both summarized lists share the other. LoadPagedItems
  /// runs after PopulateAlarms so the first page shows the merged, date-sorted list.
  /// </summary>
  protected override Task OnRunStarting(Void input)
  {
    ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmes.CollectionChanged += ListBibliotecaAlarme_CollectionChanged;
    ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmesResumido.CollectionChanged += ListBibliotecaAlarmeResumido_CollectionChanged;
    ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmes.CollectionChanged += ListBibliotecaAlarme_CollectionChanged;
    ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido.CollectionChanged += ListBibliotecaAlarmeResumido_CollectionChanged;
    PopulateAlarms();
    LoadPagedItems();
    return Task.CompletedTask;
  }

  private async Task Voltar() =>
    await navigationController.PopAsync(this).WithSync();

  /// <summary>
  /// Does nothing until a column has been chosen. Sorting uses reflection on each item's runtime
  /// type, so SortColumnName must exactly match a public property of AlarmData, or GetProperty
  /// returns null and the GetValue call throws. Values are compared with their type's default
  /// comparer. The sorted result replaces the master list before the page reloads.
  /// </summary>
  private void SortPaginacaoAlarmes()
  {
    if (string.IsNullOrEmpty(SortColumnName))
    {
      return;
    }

    listTodasAlarmes = sortAscending
        ? listTodasAlarmes.OrderBy(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item)).ToList()
        : listTodasAlarmes.OrderByDescending(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item)).ToList();

    LoadPagedItems();
  }

  /// <summary>
  /// Shared by both controllers' full lists, so sender tells which one raised the event. Added
  /// alarms go to the front of the master list without re-sorting. Remove, Replace and Move leave
  /// the list unchanged, yet every action still reloads the page.
  /// </summary>
  private void ListBibliotecaAlarme_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        if (e.NewItems != null)
        {
          foreach (Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados.ApontamentoAlarme apontamentoAlarme in e.NewItems)
          {
            listTodasAlarmes.Insert(0, new AlarmData(apontamentoAlarme.Identidade.IdentidadeAlarme, apontamentoAlarme.Identidade.DataHora.ToDateTime(), false));
            if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
            {
              TiposDeAlarme.Add(listTodasAlarmes[0].Name);
            }
          }
        }
        break;
      case NotifyCollectionChangedAction.Remove:
        break;
      case NotifyCollectionChangedAction.Replace:
        break;
      case NotifyCollectionChangedAction.Move:
        break;
      case NotifyCollectionChangedAction.Reset:
        // A Reset from one full list clears that controller's full alarms; those still in the
        // other controller's full list stay.
        var outrosAlarmes = (sender == ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmes ? ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmes : ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmes)
          .Select(a => new AlarmData(a.Identidade.IdentidadeAlarme, a.Identidade.DataHora.ToDateTime(), false)).ToList();
        // A full alarm is kept only if List.Contains finds one equal to it, by AlarmData's Equals,
        // among the items rebuilt from the other list. Summarized alarms are never touched here.
        listTodasAlarmes.RemoveAll(x => !x.AlarmeResumido && !outrosAlarmes.Contains(x));
        break;
    }

    LoadPagedItems();
  }

  /// <summary>
  /// Mirrors ListBibliotecaAlarme_CollectionChanged for the summarized lists, setting
  /// AlarmeResumido to true on added alarms.
  /// </summary>
  private void ListBibliotecaAlarmeResumido_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        if (e.NewItems != null)
        {
          foreach (Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados.ApontamentoAlarmeResumido apontamentoAlarmeResumido in e.NewItems)
          {
            listTodasAlarmes.Insert(0, new AlarmData(apontamentoAlarmeResumido.Identidade.IdentidadeAlarme, apontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(), true));
            if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
            {
              TiposDeAlarme.Add(listTodasAlarmes[0].Name);
            }
          }
        }
        break;
      case NotifyCollectionChangedAction.Remove:
        break;
      case NotifyCollectionChangedAction.Replace:
        break;
      case NotifyCollectionChangedAction.Move:
        break;
      case NotifyCollectionChangedAction.Reset:
        // A Reset from one summarized list clears that controller's summarized alarms; those
        // still in the other controller's summarized list stay.
        var outrosAlarmes = (sender == ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido ? ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmesResumido : ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido)
          .Select(a => new AlarmData(a.Identidade.IdentidadeAlarme, a.Identidade.DataHora.ToDateTime(), true)).ToList();
        // Only summarized alarms are removed here, so full alarms survive a reset of a summarized
        // list.
        listTodasAlarmes.RemoveAll(x => x.AlarmeResumido && !outrosAlarmes.Contains(x));
        break;
    }

    LoadPagedItems();
  }

  /// <summary>
  /// Stops at TotalPages. The increment goes through the CurrentPage setter, which reloads the
  /// page.
  /// </summary>
  private void FuncaoNextPage()
  {
    if (CurrentPage < TotalPages)
    {
      CurrentPage++;
    }
  }

  /// <summary>
  /// Never goes below page 1, and the decrement also reloads through the setter.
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

  /// <summary>
  /// When TotalPages is at its minimum of 1, this does the same as FuncaoFirstPage.
  /// </summary>
  private void FuncaoLastPage()
  {
    CurrentPage = TotalPages;
  }
}
