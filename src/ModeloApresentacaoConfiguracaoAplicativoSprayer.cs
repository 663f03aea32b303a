/*
 * Loads the device session and then the device's sprayer application record when the run starts,
 * keeping both in fields that saving depends on. A failed load leaves its field null, and saving
 * then does nothing, as it also does while no configuration is selected. Saving writes the
 * selected enum value's number, under the sprayer application identity, into the record and leaves
 * the screen only when the repository reports no warnings; going back always pops.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer;

/// <summary>
/// Controller type choice: offers the four sprayer configurations and stores the chosen one as the
/// default configuration of the device's sprayer record, then goes back.
/// </summary>
public class ModeloApresentacaoConfiguracaoAplicativoSprayer : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    /// <summary>
    /// Both fields are filled only by OnRunStarting, and stay null when its queries fail.
    /// </summary>
    private IdentidadeSessaoDoDispositivo? identidadeSessaoDoDispositivo;
    private DispositivoAplicativo<ParametrosAplicativoSprayer>? dispositivoAplicativo;

    public ModeloApresentacaoConfiguracaoAplicativoSprayer(Bus bus, NavigationController navigationController)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);
        ComandoVoltar = new SynchronizedCommand(async () => await navigationController.PopAsync(this).WithSync());
    }

    public ICommand ComandoSalvar { get; }

    public ICommand ComandoVoltar { get; }

    /// <summary>
    /// Every value of the enum, listed by Enum.GetValues in order of their numeric values.
    /// </summary>
    public IdentidadeConfiguracaoAplicativoSprayer[] Configuracoes { get; } = Enum.GetValues<IdentidadeConfiguracaoAplicativoSprayer>();

    public IdentidadeConfiguracaoAplicativoSprayer? ConfiguracaoSelecionada
    {
        get;
        set
        {
            // Raises PropertyChanged only on a real change, so setting the same value twice
            // notifies once.
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    protected override async Task OnRunStarting(Void input)
    {
        var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
        if (!consulta.TryGetValue(out var sessaoDoDispositivo, out _))
            return;

        identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
        // The session's device identity is passed both as the device and as the device whose
        // record is read.
        var resultado = await RepositorioDispositivoAplicativoSprayer.ObterOuInicializar(bus, identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo.IdentidadeDispositivo).WithSync();
        if (resultado.TryGetValue(out var dispositivo, out _))
            dispositivoAplicativo = dispositivo;
    }

    private async Task FuncaoSalvar()
    {
        if (ConfiguracaoSelecionada is not { } configuracao || dispositivoAplicativo == null || identidadeSessaoDoDispositivo == null)
            return;

        // The enum value's number becomes the configuration number: a selection whose value is 5
        // is stored as (Sprayer, 5). The record is changed before Alterar runs, so it stays
        // changed here even if Alterar reports warnings.
        dispositivoAplicativo.ConfiguracaoPadrao = new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Sprayer, (ushort)configuracao);
        var avisos = await RepositorioDispositivoAplicativoSprayer.Alterar(bus, identidadeSessaoDoDispositivo.IdentidadeDispositivo, dispositivoAplicativo).WithSync();
        // Any warning other than Nulo keeps the screen open, and nothing here reports it.
        if (avisos == AvisosDispositivoAplicativo.Nulo)
            await navigationController.PopAsync(this).WithSync();
    }
}
