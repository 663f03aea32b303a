/*
 * Presentation model for a tank configuration screen with Save and Back commands and no start-up
 * work. Save forwards to the H-boom spray controller's `ComandoAlteraParametroPulverizacao` only
 * when that controller has a `Controlador`. Back pops this screen from navigation.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;

public class ModeloApresentacaoConfigurarTanquePonteHVeiculoGuia : PresentationModelBase<Void, Void>
{
    #region ATRIBUTOS

    private readonly NavigationController navigationController;

    #endregion

    #region CONSTRUTOR

    public ModeloApresentacaoConfigurarTanquePonteHVeiculoGuia(NavigationController navigationController,
        SynchronizationContext synchronizationContext,
        ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia)
    {
        this.navigationController = navigationController;
        this.SynchronizationContext = synchronizationContext;
        this.ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
        this.ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
        
        // Both handlers are wrapped in `SynchronizedCommand` with the same synchronization
        // arguments, so Save and Back run under the same behaviour.
        this.ComandoSalvar = new SynchronizedCommand(this.FuncaoSalvar,
            SynchronizationBehavior.Synchronized, true);
        this.ComandoVoltar = new SynchronizedCommand(this.Voltar,
            SynchronizationBehavior.Synchronized, true);
    }

    #endregion

    #region PROPRIEDADES

    public ICommand ComandoSalvar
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

    public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

    public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }
    public SynchronizationContext SynchronizationContext { get; }

    #endregion

    #region MÉTODOS

    /// <summary>
    /// No input is used and no state is prepared; the screen relies on the controllers it was
    /// given.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }
    #endregion

    #region EVENTOS

    private async Task Voltar()
    {
        await this.navigationController.PopAsync(this).WithSync();
    }

    private void FuncaoSalvar()
    {
        // Without a `Controlador`, saving returns silently and leaves nothing to report.
        if (this.ModeloAplicacaoControladorPulverizacaoPonteH.Controlador == null)
        {
            return;
        }

        // The command is executed with a null parameter, so it must take its values from the
        // controller's own state.
        this.ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlteraParametroPulverizacao.Execute(null);
    }

    #endregion
}
