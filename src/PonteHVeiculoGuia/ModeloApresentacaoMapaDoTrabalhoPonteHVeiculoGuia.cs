/*
 * Screen model for the sprayer work map that exposes the spray controller and a device monitor for
 * binding, plus a back command that pops this screen from navigation. The monitor starts null and
 * is set only from outside through SetMonitorDispositivos, and starting the run does no work of
 * its own.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

public class ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia : PresentationModelBase<Void, Void>
{
  private readonly NavigationController navigationController;
  private ICommand? comandoVoltar;
  private MonitorDispositivos? monitorDispositivos;

  public ModeloApresentacaoMapaDoTrabalhoPonteHVeiculoGuia(
      NavigationController navigationController,
      ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH)
  {
    this.navigationController = navigationController;
    ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
    ComandoVoltar = new SynchronizedCommand(Voltar);
  }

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

  public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

  public MonitorDispositivos? MonitorDispositivos
  {
    get => monitorDispositivos;
    set
    {
      if (monitorDispositivos == value)
        return;

      monitorDispositivos = value;
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Goes through the MonitorDispositivos setter, so bindings are notified only when a different
  /// monitor is passed. Passing null clears it.
  /// </summary>
  public void SetMonitorDispositivos(MonitorDispositivos? monitor)
  {
    MonitorDispositivos = monitor;
  }

  /// <summary>
  /// Nothing is loaded or subscribed on start, so no finishing step has anything to undo.
  /// </summary>
  protected override Task OnRunStarting(Void input)
  {
    return Task.CompletedTask;
  }

  /// <summary>
  /// Returns the pop's task, so the command waits for it and sees an exception from PopAsync.
  /// </summary>
  private async Task Voltar() =>
    await navigationController.PopAsync(this).WithSync();
}
