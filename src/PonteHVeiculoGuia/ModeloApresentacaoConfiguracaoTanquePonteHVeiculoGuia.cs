/*
 * Presentation model for a tank screen that reads capacity and current level from the H-boom spray
 * controller. On start it sets the litres still missing to capacity minus level and subscribes to
 * the controller's PropertyChanged. While subscribed, each `Indicadores` change with a level shift
 * of at least 0.01 recomputes the percentage bar and stores that level as the new reference. On
 * finish it clears the litres figure and unsubscribes, so starting and finishing must alternate to
 * avoid double or stale handlers. The back command pops the screen from navigation.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

public class ModeloApresentacaoConfiguracaoTanquePonteHVeiculoGuia : PresentationModelBase<Void, Void>
{
    #region ATRIBUTOS

    private readonly NavigationController navigationController;
    /// <summary>
    /// Level last shown on the bar, used as the reference for the 0.01 threshold; it starts at 0
    /// until `UpdateProgressBarValue` first succeeds.
    /// </summary>
    private float nivelAtualDoTanque;

    #endregion

    #region CONSTRUTOR

    public ModeloApresentacaoConfiguracaoTanquePonteHVeiculoGuia(NavigationController navigationController,
        SynchronizationContext synchronizationContext,
        ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia)
    {
        this.navigationController = navigationController;
        this.SynchronizationContext = synchronizationContext;
        this.ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
        this.ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;

        this.ComandoAbastecer = new SynchronizedCommand(this.TaskAbastecer,
            SynchronizationBehavior.Synchronized, true);
        this.ComandoVoltar = new SynchronizedCommand(this.Voltar,
            SynchronizationBehavior.Synchronized, true);
    }

    #endregion

    #region PROPRIEDADES

    /// <summary>
    /// Like the other notifying properties here, the setter raises PropertyChanged only when the
    /// value actually differs.
    /// </summary>
    public ICommand ComandoAbastecer
    {
        get => field;
        set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            this.OnPropertyChanged();
        }
    } = null!;

    public ICommand ComandoVoltar
    {
        get => field;
        set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            this.OnPropertyChanged();
        }
    } = null!;

    public float Abastecer
    {
        get => field;
        set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// Null whenever capacity or current level is null, because the subtraction in `OnRunStarting`
    /// is lifted over nullable values.
    /// </summary>
    public float? LitrosRestantesCalculo
    {
        get => field;
        set
        {
            if (Nullable.Equals(field, value))
            {
                return;
            }

            field = value;
            this.OnPropertyChanged();
        }
    }

    /// <summary>
    /// Percentage of the tank filled, rounded to a whole number, for a progress bar.
    /// </summary>
    public double ProgressBarValue
    {
        get => field;
        set
        {
            if (field == value)
            {
                return;
            }

            field = value;
            this.OnPropertyChanged();
        }
    }

    public SynchronizationContext SynchronizationContext { get; }

    public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

    public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }

    #endregion

    #region MÉTODOS

    /// <summary>
    /// Leaves the bar and the stored level untouched when either capacity or level is missing.
    /// </summary>
    public void UpdateProgressBarValue()
    {
        if (!this.ModeloAplicacaoControladorPulverizacaoPonteH.Parametros.CapacidadeDoTanque.HasValue ||
            !this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.NivelTanqueAtual.HasValue)
        {
            return;
        }

        // For example, a level of 350 and a capacity of 1000 give 350 / 1000 * 100 = 35.
        this.ProgressBarValue = Math.Round(this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.NivelTanqueAtual.Value /
                                           this.ModeloAplicacaoControladorPulverizacaoPonteH.Parametros.CapacidadeDoTanque.Value * 100);
        // Recorded after the bar changes, so the handler compares later levels against the value
        // now on screen.
        this.nivelAtualDoTanque = this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.NivelTanqueAtual.Value;
    }

    protected override Task OnRunFinishing()
    {
        base.OnRunFinishing();

        // Cleared so the next run shows no leftover figure before `OnRunStarting` recomputes it.
        this.LitrosRestantesCalculo = null;
        // Unsubscribing keeps the controller from calling into this screen after it has finished
        // running.
        this.ModeloAplicacaoControladorPulverizacaoPonteH.PropertyChanged -= this.OnIndicadoresPropertyMudou;

        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        // For example, a capacity of 1000 and a level of 350 give 650.
        this.LitrosRestantesCalculo =
            this.ModeloAplicacaoControladorPulverizacaoPonteH.Parametros.CapacidadeDoTanque -
            this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.NivelTanqueAtual;
        // While the screen runs, a change of the tank level refreshes the bar.
        this.ModeloAplicacaoControladorPulverizacaoPonteH.PropertyChanged += this.OnIndicadoresPropertyMudou;

        return Task.CompletedTask;
    }

    private Task TaskAbastecer()
    {
        if (!this.ModeloAplicacaoControladorPulverizacaoPonteH.Parametros.CapacidadeDoTanque.HasValue)
        {
            return Task.CompletedTask;
        }

        return Task.CompletedTask;
    }

    private void OnIndicadoresPropertyMudou(object? sender, PropertyChangedEventArgs e)
    {
        // Ignores other properties, a missing level, and changes under 0.01; for example, a stored
        // 350 and a new 350.005 are skipped, while 351 refreshes the bar.
        if (e.PropertyName != nameof(this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores) ||
            !this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.NivelTanqueAtual.HasValue ||
            Math.Abs(this.nivelAtualDoTanque - this.ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores
                .NivelTanqueAtual.Value) < 0.01f)
        {
            return;
        }

        this.UpdateProgressBarValue();
    }

    #endregion

    #region EVENTOS

    /// <summary>
    /// The command's handler: it pops this screen off the navigation stack, and the command
    /// receives the task of that pop.
    /// </summary>
    private async Task Voltar()
    {
        await this.navigationController.PopAsync(this).WithSync();
    }

    #endregion
}
