/*
 * Drives the spraying application from startup, as a view would, over a store loaded from JSON,
 * and checks which screen ends on top of the navigation stack and what it shows. Iniciar builds a
 * fresh Ambiente, fills its store, stands in for the view's culture setter and runs either the
 * startup with its language step or the sprayer startup directly. Each test then runs commands
 * through the same pumped context and reads Topo after each one, so the order of commands is the
 * order of screens.
 */
using System.Globalization;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia3D;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

public class InicioTests
{
    /// <summary>
    /// Holds a serial number, operator, vehicle, stored configuration 1 and two jobs, the first
    /// marked selected; J2 expects configuration 1 to show as the H-bridge guide application and
    /// the selected job's name on the initial screen.
    /// </summary>
    private const string Dados = """
        { "numeroSerie": "SPR-0042", "linguagem": "Spanish", "operador": "Ana", "veiculo": "Trator 7",
          "configuracao": 1, "trabalhos": [ { "nome": "Talhão 3", "selecionado": true }, { "nome": "Talhão 9" } ] }
        """;

    /// <summary>
    /// A null dados leaves the store as Ambiente builds it; culturas is only read when the culture
    /// screen reaches the top.
    /// </summary>
    private static Ambiente Iniciar(string? dados, bool direto, List<CultureInfo>? culturas = null)
    {
        var ambiente = new Ambiente();
        if (dados != null)
            ambiente.Armazem.Carregar(dados);
        // What the view supplies: the culture setter of the language step.
        ambiente.Host.NavigationController.TopoAlterado += tela =>
        {
            // The setter is given only if the screen has none yet, so a later TopoAlterado for the
            // same screen does not replace it.
            if (tela is ModeloApresentacaoPulvCultureInfo cultura && cultura.SetCultureInfo == null)
                cultura.SetCultureInfo = culturas!.Add;
        };
        // The startup Task is discarded: Executar runs it until it waits for the user, and the
        // tests read the outcome from Topo instead.
        ambiente.Contexto.Executar(() => _ = direto
            ? ambiente.Host.Container.Resolver<AplicativoSprayerStartup>().Iniciar(CancellationToken.None)
            : ambiente.Host.Container.Resolver<AplicativoPulverizacaoStartup>().Iniciar(CancellationToken.None));
        return ambiente;
    }

    [Fact]
    public void J1_Passo_de_idioma_aplica_a_cultura_do_dispositivo_e_termina_na_tela_inicial()
    {
        var culturas = new List<CultureInfo>();
        var ambiente = Iniciar(Dados, direto: false, culturas);

        // The device's "Spanish" language is expected to apply exactly one culture, es-AR, before
        // the initial screen appears.
        Assert.Equal("es-AR", Assert.Single(culturas).Name);
        var inicial = Assert.IsType<ModeloApresentacaoTelaInicialSprayer>(ambiente.Topo);

        // Going back from the initial screen leaves nothing on the stack, so Topo becomes null.
        ambiente.Executar(inicial.BtnVoltar);
        Assert.Null(ambiente.Topo);
    }

    [Fact]
    public void J2_J3_Inicio_direto_mostra_os_dados_da_tela_inicial()
    {
        var ambiente = Iniciar(Dados, direto: true);

        var inicial = Assert.IsType<ModeloApresentacaoTelaInicialSprayer>(ambiente.Topo);
        Assert.Equal(("SPR-0042", "Ana", "Trator 7", "Talhão 3"), (inicial.NumeroSerieDispositivo, inicial.NomeOperador, inicial.NomeVeiculo, inicial.NomeDoTrabalho));
        Assert.Equal(PulvAplicativo.ConfiguracaoPonteHGuia, inicial.NomeDoAplicativo);
        Assert.True(inicial.IsAplicativoEnabled);
        // Only the major.minor.patch form is checked, not a value.
        Assert.Matches(@"^\d+\.\d+\.\d+$", inicial.VersionInfo);

        // Stored configuration 5 with no jobs: the screen shows "Sem trabalho" and the H-bridge 3D
        // guide application.
        var semTrabalho = Iniciar("""{ "configuracao": 5 }""", direto: true);
        var outra = Assert.IsType<ModeloApresentacaoTelaInicialSprayer>(semTrabalho.Topo);
        Assert.Equal(("Sem trabalho", PulvAplicativo.ConfiguracaoPonteHGuia3D), (outra.NomeDoTrabalho, outra.NomeDoAplicativo));
    }

    [Fact]
    public void J4_Sem_tipo_guardado_a_escolha_abre_e_e_o_que_a_pulverizacao_abre()
    {
        // There is no configuracao key, so the choice screen opens before the initial screen.
        var ambiente = Iniciar("""{ "trabalhos": [ { "nome": "Talhão 1", "selecionado": true } ] }""", direto: true);

        var escolha = Assert.IsType<ModeloApresentacaoConfiguracaoAplicativoSprayer>(ambiente.Topo);
        escolha.ConfiguracaoSelecionada = IdentidadeConfiguracaoAplicativoSprayer.MultipontoCortes;
        ambiente.Executar(escolha.ComandoSalvar);

        // Saving MultipontoCortes stores 4 as the default configuration; BtnNavegacao then opens
        // the transistor 3D guide navigation without asking for a job, since one is already
        // selected.
        Assert.Equal(4, ambiente.Armazem.DispositivoAplicativoSprayer!.ConfiguracaoPadrao.Valor);
        var inicial = Assert.IsType<ModeloApresentacaoTelaInicialSprayer>(ambiente.Topo);
        ambiente.Executar(inicial.BtnNavegacao);
        Assert.IsType<ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D>(ambiente.Topo);
    }

    [Fact]
    public void J5_Escolher_um_trabalho_mostra_o_seu_nome()
    {
        var ambiente = Iniciar(Dados, direto: true);
        var inicial = (ModeloApresentacaoTelaInicialSprayer)ambiente.Topo!;

        ambiente.Executar(inicial.ComandoSelecionarTrabalho);
        var gerenciamento = Assert.IsType<ModeloApresentacaoGerenciamentoTrabalho>(ambiente.Topo);
        // Index 1 is the second job in Dados, "Talhão 9".
        gerenciamento.TrabalhoSelecionado = 1;
        ambiente.Executar(gerenciamento.ComandoSelecionar);

        // Choosing a job returns to the same initial screen instance, whose job name is updated.
        Assert.Same(inicial, ambiente.Topo);
        Assert.Equal("Talhão 9", inicial.NomeDoTrabalho);
    }

    [Fact]
    public void J6_Pulverizar_pede_um_trabalho_grava_na_sessao_e_abre_a_navegacao_do_tipo_guardado()
    {
        // No jobs are stored, so BtnNavegacao first pushes job management.
        var ambiente = Iniciar("""{ "configuracao": 1 }""", direto: true);
        var inicial = (ModeloApresentacaoTelaInicialSprayer)ambiente.Topo!;

        ambiente.Executar(inicial.BtnNavegacao);
        var gerenciamento = Assert.IsType<ModeloApresentacaoGerenciamentoTrabalho>(ambiente.Topo);
        gerenciamento.NomeNovoTrabalho = "Talhão novo";
        ambiente.Executar(gerenciamento.ComandoCriar);

        var trabalho = Assert.Single(ambiente.Armazem.Trabalhos);
        // The new job's identity is written into the device session's command.
        Assert.Equal(trabalho.Identidade, ambiente.Armazem.Sessao!.Comando.IdentidadeTrabalho);
        Assert.Equal("Talhão novo", inicial.NomeDoTrabalho);
        var navegacao = Assert.IsType<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia>(ambiente.Topo);
        var pulverizacao = ambiente.Host.Container.Resolver<ModeloAplicacaoControladorPulverizacaoPonteH>();
        Assert.True(pulverizacao.Inicializado);

        // ComandoAlterarStatus switches the controller on; ComandoSair then finalizes it and
        // leaves the selector options screen on top.
        ambiente.Executar(navegacao.ComandoAlterarStatus);
        Assert.True(pulverizacao.Controlador!.StatusControlador.Status);
        ambiente.Executar(navegacao.ComandoSair);
        Assert.False(pulverizacao.Inicializado);
        Assert.IsType<ModeloApresentacaoOpcoesSeletorSprayer>(ambiente.Topo);
    }

    [Fact]
    public void Seletor_abre_as_configuracoes_sem_veiculo_e_nada_para_um_numero_desconhecido()
    {
        var ambiente = Iniciar(Dados, direto: true);
        // Opening the selector with stored configuration 1 immediately pushes the H-bridge guide
        // navigation on top of it.
        var seletor = ambiente.Abrir<ModeloApresentacaoOpcoesSeletorSprayer, Void, Void>(default);
        Assert.IsType<ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia>(ambiente.Topo);

        // Numbers 3 and 6 open configuration screens without a vehicle controller; FuncaoVoltar
        // returns from the first before the second is asked for.
        ambiente.Executar(() => seletor.InicializarConfiguracao(3));
        Assert.IsType<TransistorVeiculoNenhum.ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum>(ambiente.Topo);
        ambiente.Executar(((TransistorVeiculoNenhum.ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoNenhum)ambiente.Topo!).FuncaoVoltar);
        ambiente.Executar(() => seletor.InicializarConfiguracao(6));
        Assert.IsType<PonteHVeiculoNenhum.ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoNenhum>(ambiente.Topo);
    }
}
