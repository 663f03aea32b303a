/*
 * Tests for the sprayer's general configuration screens and the two sprayer color legends. Each
 * test builds an Ambiente, opens a screen with a typed argument through Abrir, and runs commands
 * through Executar. It then checks the screen's properties, the controller records and levels in
 * Armazem, or the awaited result. The alarm-list tests also register alarms after the screen is
 * open, to show that the list picks up new events. Those events reach the list only while the
 * screen stays open and only once its context runs.
 */
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

public class TelasGeraisTests
{
    /// <summary>
    /// Identity of the H-bridge spraying controller, used as the argument of most screens and
    /// matched against the PulverizacaoPonteH key in Armazem.
    /// </summary>
    private static readonly IdentidadeTipoControlador PonteH = new(IdentidadeTipoAplicacao.Pulverizacao, (ushort)IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH);

    /// <summary>
    /// Builds an environment that is applying spray and has one H-bridge controller record. The
    /// defaults give a 200-liter tank with a 25% alarm, which is 50 liters, and doses of 80, 100
    /// and 120.
    /// </summary>
    private static Ambiente ComControlador(float capacidade = 200, float porcentagemAlarme = 25)
    {
        var ambiente = new Ambiente();
        ambiente.Armazem.AplicandoPulverizacao = true;
        ambiente.Armazem.ControladoresPulverizacao[IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH] = new ParametroTipoAplicacaoPulverizacao
        {
            CapacidadeDoTanque = capacidade, PorcentagemNivelDoTanqueAlarme = porcentagemAlarme, Dose1 = 80, Dose2 = 100, Dose3 = 120,
        };
        return ambiente;
    }

    [Fact]
    public void J9_AbastecerEnche_o_tanque_e_apaga_o_alerta()
    {
        var ambiente = ComControlador();
        // The float in the tuple is the level passed in when the screen opens. Thirty liters is
        // below the 50-liter alarm level, so the alert starts on.
        var tela = ambiente.Abrir<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>(Tuple.Create(PonteH, 30f));

        Assert.Equal(200, tela.CapacidadeDoTanqueLitros);
        Assert.True(tela.BoolAlertar);

        ambiente.Executar(tela.AbastecerTanque);

        // With no amount to add set, refilling fills to full capacity. It writes the level both to
        // the screen and to Armazem.NivelTanque.
        Assert.Equal(200, tela.LitrosAtualNoTanque);
        Assert.Equal(200, ambiente.Armazem.NivelTanque[IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH]);
        Assert.False(tela.BoolAlertar);

        // With an amount set, the test expects the level to become 40 liters. That is below the
        // 50-liter threshold, so the alert turns back on.
        tela.LitrosParaAdicionarNoTanque = 40;
        ambiente.Executar(tela.AbastecerTanque);
        Assert.Equal(40, tela.LitrosAtualNoTanque);
        Assert.True(tela.BoolAlertar);
    }

    [Fact]
    public void J9_Sem_registro_o_tanque_cria_um_com_capacidade_padrao()
    {
        // Uses a bare environment with no controller record, so the screen has to create one.
        var ambiente = new Ambiente();
        var tela = ambiente.Abrir<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>(Tuple.Create(PonteH, 0f));

        // The record created in that case gets a capacity of 100 liters.
        Assert.Equal(100, tela.CapacidadeDoTanqueLitros);
        Assert.True(ambiente.Armazem.ControladoresPulverizacao.ContainsKey(IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH));
    }

    [Fact]
    public async Task J10_Doses_carregam_salvam_e_voltam_com_a_primeira()
    {
        var ambiente = ComControlador();
        // The out parameter is the task that completes with the screen's float? result when it
        // closes.
        var tela = ambiente.Abrir<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>([PonteH], out var resultado);
        Assert.Equal((80f, 100f, 120f), (tela.Dose1, tela.Dose2, tela.Dose3));

        tela.Dose1 = 90;
        tela.Dose3 = 150;
        ambiente.Executar(tela.ComandoSalvar);
        var salvo = ambiente.Armazem.ControladoresPulverizacao[IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH];
        Assert.Equal((90f, 100f, 150f), (salvo.Dose1, salvo.Dose2, salvo.Dose3));
        // Saving also moves Dose1Inicio to the value just stored, so a later Voltar reports 90 and
        // not the 80 the screen opened with.
        Assert.Equal(90, tela.Dose1Inicio);

        tela.Dose1 = 70;
        // Dose1 was changed to 70 but not saved before going back. The awaited result is still the
        // last saved first dose, 90.
        ambiente.Executar(tela.ComandoVoltar);
        Assert.Equal(90f, await resultado);
    }

    [Fact]
    public void J10_Sem_controlador_de_pulverizacao_mostra_a_mensagem()
    {
        var ambiente = ComControlador();
        // A vehicle controller identity is not a spraying controller. The screen posts the
        // not-received message and leaves the doses at zero.
        var veiculo = new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Veiculo, 2);
        var tela = ambiente.Abrir<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>([veiculo]);

        Assert.Contains(ambiente.Mensagens, m => m.Contains(Resources.PulvAplicativo.NaoRecebeuControladorPulverizacao));
        Assert.Equal(0, tela.Dose1);
    }

    [Fact]
    public void J11_Capacidade_salva_com_alarme_limitado_a_95_por_cento()
    {
        var ambiente = ComControlador();
        var tela = ambiente.Abrir<ModeloApresentacaoConfiguracaoCapacidadeTanque, IdentidadeTipoControlador[], Void>([PonteH]);
        // The screen shows the alarm level in liters: 25% of 200 gives 50.
        Assert.Equal((200f, 50f), (tela.CapacidadeDoTanque, tela.LitrosNivelAlarme));

        tela.CapacidadeDoTanque = 100;
        // Ninety-nine liters of a 100-liter tank would be 99%. The saved percentage is expected to
        // be capped at 95.
        tela.LitrosNivelAlarme = 99;
        ambiente.Executar(tela.ComandoSalvar);

        var salvo = ambiente.Armazem.ControladoresPulverizacao[IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH];
        Assert.Equal(100f, salvo.CapacidadeDoTanque);
        Assert.Equal(95f, salvo.PorcentagemNivelDoTanqueAlarme!.Value, 3);

        // Opening the screen again reads the stored record back. It shows the new capacity and 95%
        // of 100, which is 95 liters.
        var relida = ambiente.Abrir<ModeloApresentacaoConfiguracaoCapacidadeTanque, IdentidadeTipoControlador[], Void>([PonteH]);
        Assert.Equal(100f, relida.CapacidadeDoTanqueAtual);
        Assert.Equal(95f, relida.LitrosNivelAlarme, 3);
    }

    [Fact]
    public void J15_Lista_de_alarmes_pagina_ordena_filtra_e_recebe_eventos()
    {
        var ambiente = new Ambiente();
        var trabalho = new IdentidadeTrabalho(Guid.NewGuid());
        var inicio = new DateTime(2026, 5, 1, 8, 0, 0);
        // Six FluxoParado alarms, one minute apart from 08:00, are registered for the job. A
        // summarized VelocidadeMaxima alarm follows at 08:10, and one alarm goes to a different
        // job, which the list must leave out.
        for (int i = 0; i < 6; i++)
            ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmePulverizacao.FluxoParado, inicio.AddMinutes(i)));
        ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima, inicio.AddMinutes(10), resumido: true));
        ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(new IdentidadeTrabalho(Guid.NewGuid()), FabricaIdentidadeAlarmePulverizacao.DoseAltas, inicio));

        var tela = ambiente.Abrir<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>(trabalho);

        // Seven alarms for this job with five per page give two pages. The first page starts with
        // the newest, 08:10.
        Assert.Equal(2, tela.TotalPages);
        Assert.Equal(5, tela.PaginacaoAlarmes.Count);
        Assert.Equal("08:10:00", tela.PaginacaoAlarmes[0].Time);
        Assert.True(tela.PaginacaoAlarmes[0].AlarmeResumido);
        // The type filter lists "---" plus only the alarm types present in this job, so DoseAltas
        // from the other job is absent. The OrderBy puts "---" first and makes the check
        // independent of list order.
        Assert.Equal(["---", Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoFluxoParado, Resources.PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeMaxima], tela.TiposDeAlarme.OrderBy(x => x == "---" ? "" : "~" + x));

        ambiente.Executar(tela.ComandoNextPage);
        Assert.Equal(2, tela.PaginacaoAlarmes.Count);
        // Advancing past the last page leaves the screen on page 2.
        ambiente.Executar(tela.ComandoNextPage);
        Assert.Equal(2, tela.CurrentPage);
        ambiente.Executar(tela.ComandoFirstPage);
        Assert.Equal(5, tela.PaginacaoAlarmes.Count);

        // Setting the same sort column twice toggles the direction. The first set puts the oldest
        // (08:00) first, and the second returns to newest first.
        tela.SortColumnName = nameof(AlarmData.Time);
        Assert.Equal("08:00:00", tela.PaginacaoAlarmes[0].Time);
        tela.SortColumnName = nameof(AlarmData.Time);
        Assert.Equal("08:10:00", tela.PaginacaoAlarmes[0].Time);

        tela.TipoDeAlarmeSelecionado = Resources.PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeMaxima;
        // After the filter changes, LoadPagedItems is called so the list reflects it. Only the
        // single VelocidadeMaxima alarm remains, on one page.
        tela.LoadPagedItems();
        Assert.Equal((1, 1), (tela.TotalPages, tela.PaginacaoAlarmes.Count));

        // A new alarm that matches the active filter is added to the open list, newest first,
        // without another LoadPagedItems call.
        ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima, inicio.AddMinutes(20), resumido: true));
        Assert.Equal(2, tela.PaginacaoAlarmes.Count);
        Assert.True(tela.PaginacaoAlarmes[0].AlarmeResumido);

        // After Voltar the screen no longer receives events, so the alarm at 08:30 leaves the
        // count at 2.
        ambiente.Executar(tela.ComandoVoltar);
        ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima, inicio.AddMinutes(30)));
        Assert.Equal(2, tela.PaginacaoAlarmes.Count);
    }

    [Fact]
    public void J15_Eventos_resumidos_de_pulverizacao_e_de_outra_thread_entram_no_contexto_da_tela()
    {
        var ambiente = new Ambiente();
        var trabalho = new IdentidadeTrabalho(Guid.NewGuid());
        var tela = ambiente.Abrir<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>(trabalho);
        var inicio = new DateTime(2026, 5, 1, 8, 0, 0);

        // Registering through Executar runs on the screen's context, so the summarized alarm shows
        // up right away.
        ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmePulverizacao.FluxoParado, inicio, resumido: true));
        Assert.True(Assert.Single(tela.PaginacaoAlarmes).AlarmeResumido);

        // Published from this thread, off the screen's context: the list changes only once the context runs.
        _ = ambiente.Armazem.RegistrarAlarme(trabalho, FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima, inicio.AddMinutes(1));
        tela.LoadPagedItems();
        Assert.Single(tela.PaginacaoAlarmes);
        // Bombear runs the queued work on the screen's context, and only then does the second
        // alarm enter the list.
        ambiente.Contexto.Bombear();
        Assert.Equal(2, tela.PaginacaoAlarmes.Count);
    }

    [Fact]
    public void J15_Trabalho_sem_alarmes_abre_lista_vazia()
    {
        var ambiente = new Ambiente();
        var tela = ambiente.Abrir<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>(new IdentidadeTrabalho(Guid.NewGuid()));

        Assert.Empty(tela.PaginacaoAlarmes);
        // An empty job still reports one page, and the opened screen becomes the top of the
        // environment's screen stack.
        Assert.Equal(1, tela.TotalPages);
        Assert.Same(tela, ambiente.Topo);
    }

    [Fact]
    public void Legenda_ascendente_divide_em_faixas_de_cor()
    {
        var verde = new Color(150, 0, 255, 0);
        var vermelho = new Color(150, 255, 0, 0);
        // The range from 0 to 10 is split into 4 bands of equal width 2.5.
        var legenda = new LegendaAscendingCustomStrategySprayer(verde, vermelho, 0f, 10f, 0f, 4);

        var faixas = legenda.GetRanges().ToList();
        Assert.Equal([0f, 2.5f, 5f, 7.5f], faixas.Select(f => f.Min));
        Assert.Equal(10f, faixas[^1].Max);
        // A value below the minimum takes the first color, and values above the top band take the
        // last color. The value 3, in the second band, is expected to map to the color given on
        // the next line.
        Assert.Equal(verde, legenda.GetColor(-1f));
        Assert.Equal(new Color(150, 85, 170, 0), legenda.GetColor(3f));
        Assert.Equal(new Color(150, 85, 170, 0), legenda.GetPaint(3f).Color);
        Assert.Equal(vermelho, legenda.GetColor(9f));
        Assert.Equal(vermelho, legenda.GetColor(50f));
        // A minimum equal to the maximum leaves no range to divide, and construction is expected
        // to throw.
        Assert.Throws<InvalidOperationException>(() => new LegendaAscendingCustomStrategySprayer(verde, vermelho, 5f, 5f, 0f, 4));
    }

    [Fact]
    public void Legenda_de_valores_espelha_as_faixas_em_torno_de_zero()
    {
        // The thresholds are applied to the magnitude of the value, so -12 and 12 map to the same
        // color, as do -7 and 7. Values below the first threshold, such as 0, take the base color.
        var legenda = new LegendaCustomColorCustomValuesStrategy(Colors.Green, [(5f, Colors.Blue), (10f, Colors.Red)]);

        Assert.Equal(Colors.Red, legenda.GetColor(-12f));
        Assert.Equal(Colors.Red, legenda.GetColor(12f));
        Assert.Equal(Colors.Blue, legenda.GetColor(-7f));
        Assert.Equal(Colors.Blue, legenda.GetColor(7f));
        Assert.Equal(Colors.Green, legenda.GetColor(0f));
        Assert.Equal(4, legenda.GetRanges().Count());

        // With no thresholds, the test expects a single range, colored red.
        var vazia = new LegendaCustomColorCustomValuesStrategy(Colors.Green, []);
        Assert.Equal(Colors.Red, Assert.Single(vazia.GetRanges()).Color);
    }
}
