/*
 * Loads the three fixed-rate doses of the spraying controller for the current device session, lets
 * the view edit them, and writes them back. On start it picks the spraying controller type from
 * the input, gets the device session, and reads the controlling-device record. If that read fails,
 * it first gets or creates the applying-device record and then the controlling-device record.
 * Start-up and save share the record held in one field. Save copies the three doses into that
 * record and persists it, and going back pops the screen with the first dose as its result.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using PulvAplicativo = Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources.PulvAplicativo;


namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;

/// <summary>
/// The input is the list of controller types to choose from, and the float? is the result handed
/// back when the screen is popped by going back.
/// </summary>
public class ModeloApresentacaoDoseTaxaFixa : PresentationModelBase<IdentidadeTipoControlador[], float?>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    private readonly MessageDialog messageDialog;
    /// <summary>
    /// Filled by OnRunStarting and reused by FuncaoSalvar. It stays null if there is no spraying
    /// controller, the session is closed, or both loading and initialization fail.
    /// </summary>
    private DispositivoControlando<ParametroTipoAplicacaoPulverizacao>? dispositivoControlando;
    public ModeloApresentacaoDoseTaxaFixa(Bus bus, NavigationController navigationController, MessageDialog messageDialog, SynchronizationContext synchronizationContext)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        this.messageDialog = messageDialog;
        this.SynchronizationContext = synchronizationContext;
        ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
        ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);
        // Starts as a no-op. FuncaoSalvar executes it after a successful save, so the view has to
        // replace it through the setter to show anything.
        ShowPopupSalvar = new SynchronizedCommand(() => { });
    }

    public ICommand ComandoVoltar { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } }
    public ICommand ComandoSalvar { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } }
    public ICommand ShowPopupSalvar { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } }
    public SynchronizationContext SynchronizationContext { get; }

    public float Dose1 { get => field; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    /// <summary>
    /// Baseline for Dose1, set on load and after a successful save. Dose2 and Dose3 have no such
    /// baseline.
    /// </summary>
    public float Dose1Inicio { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    public float Dose2 { get => field; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    public float Dose3 { get => field; set { if (field == value) return; field = value; OnPropertyChanged(); } }

    protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Only the first entry whose application type is spraying is used, and any others are
        // ignored.
        var tipoControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao);
        if (tipoControlador != null)
        {
            var resultSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            // On a closed session the warning text is shown and loading stops, leaving the record
            // null.
            if(resultSessao.TryGetValue(out var sessao, out var avisoSessaoPadrao) == false)
            {
                await messageDialog.ShowAsync(PulvAplicativo.SessaoDispositivoFechada, avisoSessaoPadrao.ToString(), EventLevel.Error);
                return;
            }
            // Pairs the session's device with the chosen controller type, though only the device
            // part is passed on below, twice.
            var identidadeControlador = new IdentidadeDispositivoControlando(sessao.Identidade.IdentidadeDispositivo, tipoControlador);

            var result = await RepositorioDispositivoControlandoPulverizacao.Obter(bus, identidadeControlador.IdentidadeDispositivo, identidadeControlador.IdentidadeDispositivo, (IdentidadeTipoControladorPulverizacao)tipoControlador.Valor).WithSync();
            if (result.TryGetValue(out dispositivoControlando, out _))
            {
                // Missing doses become 0, so a record with Dose1 null shows 0 in both Dose1 and
                // Dose1Inicio, and a later save writes 0 instead of null.
                Dose1 = Dose1Inicio = dispositivoControlando.Parametros.Dose1 ?? 0f;
                Dose2 = dispositivoControlando.Parametros.Dose2 ?? 0f;
                Dose3 = dispositivoControlando.Parametros.Dose3 ?? 0f;
            }
            else
            {
                // The applying-device record is fetched or created before the controlling one. If
                // that fails, loading stops with all doses at 0 and no record.
                Result<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando> resultadoAplicando = await RepositorioDispositivoAplicandoPulverizacao.ObterOuInicializar(bus, identidadeControlador.IdentidadeDispositivo, identidadeControlador.IdentidadeDispositivo).WithSync();
                if (resultadoAplicando.TryGetValue(out _, out _) == false)
                    return;

                // The controlling-device record is created with a fixed length of 3 metres.
                var resultInicializado = await RepositorioDispositivoControlandoPulverizacao.ObterOuInicializar(bus, identidadeControlador.IdentidadeDispositivo, identidadeControlador.IdentidadeDispositivo, (IdentidadeTipoControladorPulverizacao)tipoControlador.Valor, new Mathematics.Model.Dimensions.Length.Metre(3)).WithSync();
                // If initialization also fails, the record stays null and the doses keep their
                // defaults.
                if (resultInicializado.TryGetValue(out dispositivoControlando, out _))
                {
                    Dose1 = Dose1Inicio = dispositivoControlando.Parametros.Dose1 ?? 0f;
                    Dose2 = dispositivoControlando.Parametros.Dose2 ?? 0f;
                    Dose3 = dispositivoControlando.Parametros.Dose3 ?? 0f;
                }
            }
        }
        else
        {
            // No spraying entry in the input, so an error is shown without detail text.
            await messageDialog.ShowAsync(PulvAplicativo.NaoRecebeuControladorPulverizacao, null, EventLevel.Error);
        }
    }

    private async Task FuncaoSalvar()
    {
        // With nothing loaded, saving only closes the screen, and no result is passed back.
        if (dispositivoControlando == null)
        {
            await navigationController.PopAsync(this).WithSync();
            return;
        }
        // The edits go into the held record itself before the write. If the write fails, that
        // object keeps the new doses while Dose1Inicio keeps the old first dose.
        dispositivoControlando.Parametros.Dose1 = Dose1;
        dispositivoControlando.Parametros.Dose2 = Dose2;
        dispositivoControlando.Parametros.Dose3 = Dose3;

        var consulta = await RepositorioDispositivoControlandoPulverizacao.Alterar(bus, dispositivoControlando.Identidade.IdentidadeDispositivo, dispositivoControlando).WithSync();
        // Only Sucesso moves the baseline and triggers the popup, and any other result gives no
        // feedback.
        if (consulta == AvisosDispositivoControlando.Sucesso)
        {
            Dose1Inicio = Dose1;
            ShowPopupSalvar.Execute(null);
        }
    }

    private async Task FuncaoVoltar()
    {
        // Leaving returns the first rate as last loaded or saved, not an unsaved edit.
        await navigationController.PopAsync(this, Dose1Inicio).WithSync();
    }
}
