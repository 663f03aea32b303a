/*
 * Checks the report menu, the job report and the job map over a store filled directly with
 * sessions, indicators and continuous telemetry. Sessao and Secao, with Quadrado for outlines,
 * build that data; MapaComTelemetria opens the map, hands it a Mapa3DLight renderer and waits for
 * the drawing. Work the screens start runs through the pumped context, so Esperar pumps it until a
 * condition holds before asserting. Two tests push the same model a second time to check that its
 * totals start over.
 */
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;
using Solribex.Mapa.Mensagens;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

public class RelatoriosTests
{
    /// <summary>
    /// Indicators are matched by name, so each pair adds a value under that indicator for the job
    /// and application given.
    /// </summary>
    private static void Sessao(Ambiente ambiente, Trabalho trabalho, IdentidadeTipoAplicacao aplicacao, params (string Nome, float Valor)[] indicadores)
        => ambiente.Armazem.SessoesDeTrabalho.Add(new SessaoDeTrabalho(new IdentidadeTrabalhoPorAplicacao(trabalho.Identidade, aplicacao),
            new ColecaoValorIndicador([.. indicadores.Select(i => new ValorIndicador(new IdentidadeIndicador(i.Nome), i.Valor))])));

    /// <summary>A square of about 110 m from (lat, lon), as a section's or a boundary's outline.</summary>
    private static GeoPolygon2D Quadrado(double lat, double lon, double lado = 0.001)
        => new([.. new[] { (0, 0), (0, 1), (1, 1), (1, 0) }.Select(p => new Position2D(new ArcDegree(lat + p.Item1 * lado), new ArcDegree(lon + p.Item2 * lado)))]);

    /// <summary>
    /// One telemetry section: an outline and the sensor values read over it.
    /// </summary>
    private static SecaoTelemetriaContinuaGeometria Secao(GeoPolygon2D geometria, params (IdentidadeSensor Sensor, float Valor)[] valores)
        => new(geometria, new ColecaoValorSensor([.. valores.Select(v => new ValorSensor(v.Sensor, v.Valor))]));

    private static void Esperar(Ambiente ambiente, Func<bool> condicao)
    {
        // At most 300 pumps, so a condition that never holds fails the assert below instead of
        // looping forever; a condition already true pumps nothing.
        for (var i = 0; i < 300 && !condicao(); i++)
            ambiente.Contexto.Bombear();
        Assert.True(condicao());
    }

    [Fact]
    public void J14_Menu_mostra_o_trabalho_e_abre_alarmes_relatorio_e_mapa_do_trabalho()
    {
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 7");
        // The menu takes the job identity and shows the job's name.
        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho, Void>(trabalho.Identidade);
        Assert.Equal("Talhão 7", menu.NomeDoTrabalho);

        ambiente.Executar(menu.ComandoAlarmesDoTrabalho);
        var alarmes = Assert.IsType<ModeloApresentacaoListaDeAlarmes>(ambiente.Topo);
        ambiente.Executar(alarmes.ComandoVoltar);

        ambiente.Executar(menu.ComandoRelatorioDoTrabalho);
        var relatorio = Assert.IsType<ModeloApresentacaoRelatorio>(ambiente.Topo);
        Assert.Equal("Talhão 7", relatorio.NomeDoTrabalhoSelecionado);
        ambiente.Executar(relatorio.ComandoVoltar);
        Assert.Same(menu, ambiente.Topo);

        ambiente.Executar(menu.ComandoMapaDoTrabalho);
        var mapa = Assert.IsType<ModeloApresentacaoMapaDoTrabalho>(ambiente.Topo);
        // The map draws into the renderer assigned here; the test waits until it places the
        // vehicle.
        var renderizador = new Mapa3DLight();
        mapa.Mapa3DInterface = renderizador;
        Esperar(ambiente, () => renderizador.Veiculo is not null);
        ambiente.Executar(mapa.ComandoVoltar);
        Assert.Same(menu, ambiente.Topo);
        Assert.Empty(ambiente.Mensagens);
    }

    [Fact]
    public void J14_Menu_sem_sessao_do_dispositivo_mostra_a_mensagem()
    {
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 7");
        // With the device session removed after the job is created, the menu opens with an empty
        // name and one message containing SessaoFechada.
        ambiente.Armazem.Sessao = null;

        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho, Void>(trabalho.Identidade);

        Assert.Equal("", menu.NomeDoTrabalho);
        var mensagem = Assert.Single(ambiente.Mensagens);
        Assert.Contains("SessaoFechada", mensagem);

        // The report shows its messages and stays open.
        ambiente.Abrir<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>(trabalho.Identidade, out var relatorio);
        Assert.False(relatorio.IsFaulted);
        Assert.IsType<ModeloApresentacaoRelatorio>(ambiente.Topo);
    }

    [Fact]
    public void J14_Relatorio_soma_as_sessoes_do_trabalho_e_calcula_as_porcentagens()
    {
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 7");
        var outro = ambiente.Armazem.CriarTrabalho("Outro");
        var pulv = IdentidadeTipoAplicacao.Pulverizacao;
        var veic = IdentidadeTipoAplicacao.Veiculo;
        // Three spraying sessions for this job and one for another job, whose values must not
        // count.
        Sessao(ambiente, trabalho, pulv, ("AreaPercorridaHectare", 2), ("ProdutoAplicado", 50), ("RendimentoHectare", 10), ("AreaTotal", 30));
        Sessao(ambiente, trabalho, pulv, ("AreaPercorridaHectare", 3), ("ProdutoAplicado", 70), ("AreaTotal", 30));
        Sessao(ambiente, trabalho, pulv, ("AreaPercorridaHectare", 1), ("RendimentoHectare", 20));
        Sessao(ambiente, outro, pulv, ("AreaPercorridaHectare", 100), ("RendimentoHectare", 99));
        // Two vehicle sessions with times, speeds and contour.
        Sessao(ambiente, trabalho, veic, ("TempoTrabalhando", 30), ("TempoTranslado", 10), ("TempoParado", 10), ("VelocidadeMaxima", 12), ("VelocidadeMedia", 8), ("AreaContorno", 4), ("PerimetroContorno", 900));
        Sessao(ambiente, trabalho, veic, ("TempoTrabalhando", 20), ("TempoTranslado", 15), ("TempoParado", 15), ("VelocidadeMaxima", 15), ("VelocidadeMedia", 10), ("AreaContorno", 6), ("PerimetroContorno", 1100));

        var relatorio = ambiente.Abrir<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>(trabalho.Identidade);

        void Conferir()
        {
            var p = relatorio.IndicadoresPulverizacao;
            // Area and product are added, 2 + 3 + 1 = 6 and 50 + 70 = 120; AreaTotal stays 30
            // though two sessions carry it, and yield 15 is the mean of the two sessions that have
            // one, 10 and 20.
            Assert.Equal((6f, 120f, 30f), (p.AreaPercorridaHectare, p.ProdutoAplicado, p.AreaTotal));
            Assert.Equal(15f, p.RendimentoHectare);
            var v = relatorio.IndicadoresVeiculo;
            // Times are added (30 + 20, 10 + 15, 10 + 15), top speed is the larger of 12 and 15,
            // and mean speed the mean of 8 and 10; contour area 4 + 6 and perimeter 900 + 1100 are
            // added.
            Assert.Equal((50f, 25f, 25f, 15f, 9f), (v.TempoTrabalhando, v.TempoTranslado, v.TempoParado, v.VelocidadeMaxima, v.VelocidadeMedia));
            Assert.Equal((10f, 2000f), (v.AreaContorno, v.PerimetroContorno));
            // Each time over their sum of 100: 50, 25 and 25 per cent.
            Assert.Equal(("50%", "25%", "25%"), (relatorio.TrabalhadoPorcentagem, relatorio.EmTransladoPorcentagem, relatorio.ParadoPorcentagem));
        }
        Conferir();

        // The same screen run again starts its totals over.
        ambiente.Executar(relatorio.ComandoVoltar);
        // A new presenter over the same model instance; Conferir passing again shows the sums were
        // not added on top of the first run.
        ambiente.Contexto.Executar(() => _ = ambiente.Host.NavigationController.PushAsync(new PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>(relatorio), trabalho.Identidade));
        Conferir();
    }

    /// <summary>A job with a boundary, three spraying sections (one without a flow sensor) and vehicle telemetry, opened on its map.</summary>
    private static (Ambiente, ModeloApresentacaoMapaDoTrabalho, Mapa3DLight, Task<Void>) MapaComTelemetria(GeoPolygon2D? bordadura)
    {
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 7");
        // A null boundary leaves only the section layer, which the wait below expects.
        trabalho.Bordadura = bordadura;
        var pulv = new IdentidadeTrabalhoPorAplicacao(trabalho.Identidade, IdentidadeTipoAplicacao.Pulverizacao);
        var veic = new IdentidadeTrabalhoPorAplicacao(trabalho.Identidade, IdentidadeTipoAplicacao.Veiculo);
        // Two spraying blocks: the first with flow, dose error and speed on two squares, the
        // second without flow on a third square further north; vehicle telemetry gives line
        // distances 3 and 5.
        ambiente.Armazem.TelemetriasContinua.Add(new TelemetriaContinuaGeometria(pulv, [
            Secao(Quadrado(-22.499, -47.099), (FabricaIdentidadeSensorPulverizacao.LitrosPorMinuto, 10), (FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem, 2), (FabricaIdentidadeSensorPulverizacao.Velocidade, 6)),
            Secao(Quadrado(-22.498, -47.099), (FabricaIdentidadeSensorPulverizacao.LitrosPorMinuto, 20), (FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem, 4), (FabricaIdentidadeSensorPulverizacao.Velocidade, 9))]));
        ambiente.Armazem.TelemetriasContinua.Add(new TelemetriaContinuaGeometria(pulv, [
            Secao(Quadrado(-22.497, -47.099), (FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem, 6), (FabricaIdentidadeSensorPulverizacao.Velocidade, 12))]));
        ambiente.Armazem.TelemetriasContinua.Add(new TelemetriaContinuaGeometria(veic, [
            Secao(Quadrado(-22.499, -47.099), (FabricaIdentidadeSensorVeiculo.DistanciaLinha, 3)),
            Secao(Quadrado(-22.498, -47.099), (FabricaIdentidadeSensorVeiculo.DistanciaLinha, 5))]));

        var tela = ambiente.Abrir<ModeloApresentacaoMapaDoTrabalho, IdentidadeTrabalho, Void>(trabalho.Identidade, out var resultado);
        var mapa = new Mapa3DLight();
        tela.Mapa3DInterface = mapa;
        // Waits until the line distance is set and the expected layers (sections, plus the
        // boundary when given) each hold polygons.
        Esperar(ambiente, () => tela.DistEntreLinhas != 0 && mapa.Layers.Count == (bordadura is null ? 1 : 2) && mapa.Layers.All(l => l.Poligonos.Count > 0));
        return (ambiente, tela, mapa, resultado);
    }

    [Fact]
    public void J14_Mapa_mostra_medias_um_poligono_por_secao_e_o_contorno_do_trabalho()
    {
        var (ambiente, tela, mapa, _) = MapaComTelemetria(Quadrado(-22.5, -47.1, 0.01));

        // Speed 9 is the mean of 6, 9 and 12, dose error 4 of 2, 4 and 6, line distance 4 of 3 and
        // 5; flow 10 fits 10 + 20 spread over all three sections.
        Assert.Equal((10f, 9f, 4f, 4f), (tela.MediaLitrosMinutos, tela.MediaVelocidade, tela.MediaErroDose, tela.DistEntreLinhas));
        var secoes = Assert.Single(mapa.Layers, l => l.Poligonos.Count == 3);
        // One polygon per section, valued with its dose error, in order.
        Assert.Equal([2f, 4f, 6f], secoes.Poligonos.Select(x => x.Valor));
        Assert.NotNull(secoes.Legenda);
        // The boundary, about 1.1 km on each side, is drawn in metres from its first vertex.
        var contorno = Assert.Single(Assert.Single(mapa.Layers, l => l.Poligonos.Count == 1).Poligonos).Poligono.PolyLine2D.Points;
        // At latitude -22.5 a hundredth of a degree spans about 1.03 km east-west and 1.11 km
        // north-south, hence the narrower range for X.
        Assert.InRange(contorno.Max(x => x.X) - contorno.Min(x => x.X), 1000, 1100);
        Assert.InRange(contorno.Max(x => x.Y) - contorno.Min(x => x.Y), 1100, 1130);

        ambiente.Executar(tela.ComandoEnquadrarView);
        Esperar(ambiente, () => mapa.VistaAerea is not null);
        var (x1, y1, x2, y2) = mapa.VistaAerea!.Value;
        // Framing puts the view's corners outside the boundary on every side.
        Assert.True(x1 < 0 && y1 < 0 && x2 > 1000 && y2 > 1100);
        Assert.Empty(ambiente.Mensagens);
    }

    [Fact]
    public async Task J14_Mapa_legenda_invalida_avisa_valida_e_enviada_zoom_e_voltar_descadastra()
    {
        var (ambiente, tela, mapa, resultado) = MapaComTelemetria(Quadrado(-22.5, -47.1, 0.01));
        var secoes = mapa.Layers.Single(l => l.Poligonos.Count == 3);
        // The colour for 0.12 under the legend drawn first, compared again once the range changes.
        Assert.Equal(new Color(255, 255, 0, 0), secoes.Legenda!.GetColor(0.12f));

        // The button stays enabled, yet the command rejects a start of 20 with one message and
        // keeps the same legend object.
        tela.ErroEntreLinhasDe = 20;
        Assert.True(tela.IsAlterarLegendaEnabled);
        var legenda = secoes.Legenda;
        ambiente.Executar(tela.ComandoAlterarLegenda);
        Assert.Single(ambiente.Mensagens);
        Assert.Same(legenda, secoes.Legenda);

        tela.ErroEntreLinhasDe = 5;
        tela.ErroEntreLinhasAte = 15;
        // A range of 5 to 15 is accepted and reaches the renderer as a new legend, so the colour
        // for 0.12 changes.
        ambiente.Executar(tela.ComandoAlterarLegenda);
        Esperar(ambiente, () => secoes.Legenda != legenda);
        Assert.Equal(new Color(255, 255, 255, 0), secoes.Legenda!.GetColor(0.12f));

        // Two steps in and one out leave Zoom at 1 once the renderer has been updated through the
        // context.
        ambiente.Executar(tela.ComandoZoomIn);
        ambiente.Executar(tela.ComandoZoomIn);
        ambiente.Executar(tela.ComandoZoomOut);
        Esperar(ambiente, () => mapa.Zoom == 1);

        // Going back removes the map from the store and completes the push's Task with nothing
        // left under it.
        ambiente.Executar(tela.ComandoVoltar);
        Assert.Empty(ambiente.Armazem.Mapas);
        Assert.True(resultado.IsCompleted);
        await resultado;
        Assert.Null(ambiente.Topo);
    }

    [Fact]
    public void J14_Mapa_desenha_e_enquadra_a_telemetria_na_origem_do_contorno()
    {
        // The boundary starts at its north-west corner; the sections lie inside it.
        var (ambiente, _, mapa, _) = MapaComTelemetria(new GeoPolygon2D([.. Enumerable.Reverse(Quadrado(-22.5, -47.1, 0.01).Points)]));

        // The contour layer is the one with a single polygon.
        var contorno = mapa.Layers.Single(l => l.Poligonos.Count == 1).Poligonos[0].Poligono.PolyLine2D.Points;
        var (minX, maxX, minY, maxY) = (contorno.Min(p => p.X), contorno.Max(p => p.X), contorno.Min(p => p.Y), contorno.Max(p => p.Y));
        Assert.All(mapa.Layers.Single(l => l.Poligonos.Count == 3).Poligonos.SelectMany(p => p.Poligono.PolyLine2D.Points), p =>
        {
            Assert.InRange(p.X, minX, maxX);
            Assert.InRange(p.Y, minY, maxY);
        });
        // Framed once the map is filled, without the button: the boundary and a tenth of it on each side.
        Esperar(ambiente, () => mapa.VistaAerea is not null);
        // Compared to one decimal place.
        Assert.Equal(maxX + ((maxX - minX) / 10), mapa.VistaAerea!.Value.X2, 1);
        Assert.Equal(maxY + ((maxY - minY) / 10), mapa.VistaAerea!.Value.Y2, 1);
    }

    [Fact]
    public void J14_Mapa_sem_contorno_enquadra_a_telemetria_e_sem_mapa_registrado_volta()
    {
        // Without a boundary the framing covers the three telemetry squares: about 100 m east-west
        // and, stacked from latitude -22.499 to -22.496, about 330 m north-south.
        var (semContorno, _, mapa, _) = MapaComTelemetria(null);
        Esperar(semContorno, () => mapa.VistaAerea is not null);
        var (x1, y1, x2, y2) = mapa.VistaAerea!.Value;
        Assert.True(x1 < 0 && y1 < 0 && x2 > 100 && y2 > 330);

        // A second environment with a map screen that is left without ever assigning a renderer.
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 7");
        Sessao(ambiente, trabalho, IdentidadeTipoAplicacao.Pulverizacao, ("AreaPercorridaHectare", 2), ("ProdutoAplicado", 50));
        var tela = ambiente.Abrir<ModeloApresentacaoMapaDoTrabalho, IdentidadeTrabalho, Void>(trabalho.Identidade, out var resultado);
        // Going back completes the push even though nothing was drawn.
        ambiente.Executar(tela.ComandoVoltar);
        Assert.True(resultado.IsCompleted);
        Assert.Null(ambiente.Topo);

        // Run again, its totals start over.
        ambiente.Contexto.Executar(() => _ = ambiente.Host.NavigationController.PushAsync(new PresenterBase<ModeloApresentacaoMapaDoTrabalho, IdentidadeTrabalho, Void>(tela), trabalho.Identidade));
        // Pushed again, area and product equal the single session's 2 and 50 instead of being
        // added to the first run's.
        Assert.Equal((2f, 50f), (tela.AreaPecorrida, tela.ProdutosAplicados));
    }
}
