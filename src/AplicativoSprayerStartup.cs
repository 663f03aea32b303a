/*
 * Starts the sprayer app by pushing its home screen, and defines four configuration presenters,
 * one for each pairing of a PonteH or Transistor spray controller with a guidance navigation
 * screen, with or without the 3D suffix. Each presenter first lets the shared base class run its
 * start-up step for the device session. It then pushes its own navigation screen, passing a list
 * of command pairs taken from the base class. Once that awaited push finishes, it calls the base
 * FuncaoVoltar to finalize and leave. The four differ only in the configuration number, the
 * navigation factory, the controller type and the command list.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia3D;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia3D;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer;

/// <summary>
/// Entry point of the sprayer app; it keeps only the navigation controller and the factory for the
/// home-screen presenter.
/// </summary>
public class AplicativoSprayerStartup : AplicativoSprayer
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoTelaInicialSprayer, Void, Void>> fabricaApresentacaoTelaInicial;

    public AplicativoSprayerStartup(
        NavigationController navigationController,
        Factory<PresenterBase<ModeloApresentacaoTelaInicialSprayer, Void, Void>> fabricaApresentacaoTelaInicial)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoTelaInicial = fabricaApresentacaoTelaInicial;
    }

    /// <summary>
    /// Builds a new home presenter from the factory on each call and returns the push task
    /// directly, so the caller decides when to await it.
    /// </summary>
    public Task Iniciar(CancellationToken cancellationToken)
    {
        return this.navigationController.PushAsync<ModeloApresentacaoTelaInicialSprayer>(this.fabricaApresentacaoTelaInicial.Create());
    }
}

/// <summary>
/// Configuration presenter for the PonteH controller on the plain guidance screen; the base class
/// stores both controllers, and this class only chooses the screen and its commands.
/// </summary>
public class ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext,
        NavigationController navigationController,
        MonitorDispositivos monitorDispositivos,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculo,
        ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulv,
        Factory<PresenterBase<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia, Collection<Tuple<TypeOfCommand, ICommand>>, Void>> fabricaApresentacaoSprayerNavegacaoPonteHVeiculoGuia)
        : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo(
            bus,
            messageDialog,
            synchronizationContext,
            navigationController,
            monitorDispositivos,
            modeloAplicacaoControladorVeiculo,
            modeloAplicacaoControladorPulv)
{
    /// <summary>
    /// Pairs the base class's Sprayer identity with number 1; the other presenters in this file use
    /// 5, 2 and 4, so each configuration gets its own identity.
    /// </summary>
    protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo, 1);

    /// <summary>
    /// The base start-up step is awaited before navigating, so its work on the session is finished
    /// before the navigation screen is pushed.
    /// </summary>
    protected override async Task OnRunStarting(SessaoDoDispositivo input)
    {
        await base.OnRunStarting(input).WithSync();
        await this.NavegarParaNavegacao().WithSync();
    }

    /// <summary>
    /// Opens the navigation screen and, when the awaited push returns, leaves this presenter
    /// through the base FuncaoVoltar.
    /// </summary>
    private async Task NavegarParaNavegacao()
    {
        // Each tuple pairs a TypeOfCommand with the base-class command that the navigation screen
        // should use for it; this variant passes four pairs.
        await this.NavigationController
            .PushAsync<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia,
                Collection<Tuple<TypeOfCommand, ICommand>>>(
                fabricaApresentacaoSprayerNavegacaoPonteHVeiculoGuia.Create(),
                new()
                {
                    new (TypeOfCommand.Inicializar, this.ComandoInicializar),
                    new (TypeOfCommand.AlterarStatus, this.ComandoAlteraStatus),
                    new (TypeOfCommand.AlterarCorteSecao, this.ComandoAlterarCorteSecao),
                    new (TypeOfCommand.AlterarStatusSecao, this.ComandoAlteraStatusSecao),
                })
            .WithSync();

        // Reached only after the push above has finished, so finalizing and popping happen after
        // the navigation screen is done.
        await this.FuncaoVoltar().WithSync();
    }
}
/// <summary>
/// Same flow as the PonteH presenter above, but for the 3D navigation screen with configuration
/// number 5.
/// </summary>
public class ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia3D(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext,
        NavigationController navigationController,
        MonitorDispositivos monitorDispositivos,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculo,
        ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulv,
        Factory<PresenterBase<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D, Collection<Tuple<TypeOfCommand, ICommand>>, Void>> fabricaApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D)
        : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo(
            bus,
            messageDialog,
            synchronizationContext,
            navigationController,
            monitorDispositivos,
            modeloAplicacaoControladorVeiculo,
            modeloAplicacaoControladorPulv)
{
    protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo, 5);

    protected override async Task OnRunStarting(SessaoDoDispositivo input)
    {
        await base.OnRunStarting(input).WithSync();
        await this.NavegarParaNavegacao().WithSync();
    }

    private async Task NavegarParaNavegacao()
    {
        // This list has a fifth pair, AlterarCorteSecaoSecao, which the other three presenters in
        // this file do not pass.
        await this.NavigationController
            .PushAsync<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D,
                Collection<Tuple<TypeOfCommand, ICommand>>>(
                fabricaApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D.Create(),
                new()
                {
                    new (TypeOfCommand.Inicializar, this.ComandoInicializar),
                    new (TypeOfCommand.AlterarStatus, this.ComandoAlteraStatus),
                    new (TypeOfCommand.AlterarCorteSecao, this.ComandoAlterarCorteSecao),
                    new (TypeOfCommand.AlterarStatusSecao, this.ComandoAlteraStatusSecao),
                    new (TypeOfCommand.AlterarCorteSecaoSecao, this.ComandoAlterarCorteSecaoSecao),
                })
            .WithSync();

        await this.FuncaoVoltar().WithSync();
    }
}

/// <summary>
/// Transistor version for the plain guidance screen; its constructor takes the spray controller
/// before the vehicle controller but passes both to the base class in the base's own order.
/// </summary>
public class ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia(
    Bus bus,
    MessageDialog messageDialog,
    SynchronizationContext synchronizationContext,
    NavigationController navigationController,
    MonitorDispositivos monitorDispositivos,
    ModeloAplicacaoControladorPulverizacaoTransistor modeloAplicacaoControladorPulv,
    ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculo,
    Factory<PresenterBase<ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia, Collection<Tuple<TypeOfCommand, ICommand>>, Void>> fabricaApresentacaoSprayerNavegacaoTransistorVeiculoGuia)
    : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo(
        bus,
        messageDialog,
        synchronizationContext,
        navigationController,
        monitorDispositivos,
        modeloAplicacaoControladorVeiculo,
        modeloAplicacaoControladorPulv)
{
    /// <summary>
    /// Configuration number 2 with the Sprayer identity.
    /// </summary>
    protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo, 2);

    protected override async Task OnRunStarting(SessaoDoDispositivo input)
    {
        await base.OnRunStarting(input).WithSync();
        await this.NavegarParaNavegacao().WithSync();
    }

    private async Task NavegarParaNavegacao()
    {
        // The same four command pairs as the plain PonteH presenter, sent to the Transistor
        // navigation screen.
        await this.NavigationController
            .PushAsync<ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia, Collection<Tuple<TypeOfCommand, ICommand>>>(
                fabricaApresentacaoSprayerNavegacaoTransistorVeiculoGuia.Create(),
                new()
                {
                    new (TypeOfCommand.Inicializar, this.ComandoInicializar),
                    new (TypeOfCommand.AlterarStatus, this.ComandoAlteraStatus),
                    new (TypeOfCommand.AlterarCorteSecao, this.ComandoAlterarCorteSecao),
                    new (TypeOfCommand.AlterarStatusSecao, this.ComandoAlteraStatusSecao),
                })
            .WithSync();

        await this.FuncaoVoltar().WithSync();
    }
}


/// <summary>
/// Transistor version for the 3D guidance screen, with the same constructor parameter order as the
/// plain Transistor presenter.
/// </summary>
public class ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia3D(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext,
        NavigationController navigationController,
        MonitorDispositivos monitorDispositivos,
        ModeloAplicacaoControladorPulverizacaoTransistor modeloAplicacaoControladorPulv,
        ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculo,
        Factory<PresenterBase<ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D, Collection<Tuple<TypeOfCommand, ICommand>>, Void>> fabricaApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D)
    : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo(
        bus,
        messageDialog,
        synchronizationContext,
        navigationController,
        monitorDispositivos,
        modeloAplicacaoControladorVeiculo,
        modeloAplicacaoControladorPulv)
{
    /// <summary>
    /// Configuration number 4 with the Sprayer identity.
    /// </summary>
    protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo, 4);

    protected override async Task OnRunStarting(SessaoDoDispositivo input)
    {
        await base.OnRunStarting(input).WithSync();
        await this.NavegarParaNavegacao().WithSync();
    }

    private async Task NavegarParaNavegacao()
    {
        // Unlike the PonteH 3D presenter, this list has only the four shared pairs and no
        // AlterarCorteSecaoSecao.
        await this.NavigationController
            .PushAsync<ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D,
                Collection<Tuple<TypeOfCommand, ICommand>>>(
                fabricaApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D.Create(),
                new()
                {
                    new (TypeOfCommand.Inicializar, this.ComandoInicializar),
                    new (TypeOfCommand.AlterarStatus, this.ComandoAlteraStatus),
                    new (TypeOfCommand.AlterarCorteSecao, this.ComandoAlterarCorteSecao),
                    new (TypeOfCommand.AlterarStatusSecao, this.ComandoAlteraStatusSecao),
                })
            .WithSync();

        await this.FuncaoVoltar().WithSync();
    }
}
