/*
 * Runs the four guided spraying screens (H-bridge and transistor, each plain and 3D) through the
 * same scenarios, and checks two screens that only the H-bridge has. Cenario creates a job, points
 * the session at it, feeds the file dialog from a queue and opens the chosen configuration screen,
 * which pushes its navigation screen. The navigation screen is held as dynamic because the four
 * types expose the same member names without a shared type. Each test runs commands on it and
 * reads the spraying and vehicle controllers through the configuration screen to see the effects.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia3D;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia3D;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Esri = NetTopologySuite.IO.Esri;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

public class NavegacaoTests
{
    /// <summary>
    /// Selects the configuration screen that Cenario opens; each InlineData row names one.
    /// </summary>
    public enum Tela { PonteH, PonteH3D, Transistor, Transistor3D }

    private sealed class Cenario
    {
        public Ambiente Ambiente { get; } = new();
        public Trabalho Trabalho { get; }
        public ModeloApresentacaoConfiguracaoPulverizacaoVeiculo Configuracao { get; }
        /// <summary>
        /// Dynamic, so members such as ComandoAlterarStatus and LitrosMinutos bind at run time on
        /// any of the four navigation types.
        /// </summary>
        public dynamic Navegacao { get; }
        public ModeloAplicacaoControladorPulverizacao Pulv => Configuracao.ModeloAplicacaoControladorPulv;
        /// <summary>
        /// A configuration built with another vehicle controller would make this cast throw.
        /// </summary>
        public ModeloAplicacaoControladorVeiculoGuia Veiculo => (ModeloAplicacaoControladorVeiculoGuia)Configuracao.ModeloAplicacaoControladorVeiculo;
        /// <summary>
        /// Paths the dialog returns, in order: each Escolher call dequeues one, so a path must be
        /// queued before the command that opens the dialog, and an empty queue throws.
        /// </summary>
        public Queue<string> Arquivos { get; } = new();

        public Cenario(Tela tela)
        {
            Trabalho = Ambiente.Armazem.CriarTrabalho("Talhão 1");
            // Pointing the session at the job before opening makes it the job the screens work on;
            // the alarm-list test registers an alarm on it and expects it in the list.
            Ambiente.Armazem.Sessao!.Comando.IdentidadeTrabalho = Trabalho.Identidade;
            Ambiente.Host.Container.Resolver<OpenFileDialog>().Escolher = _ => Task.FromResult<string?>(Arquivos.Dequeue());
            Configuracao = tela switch
            {
                Tela.PonteH => Abrir<ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia>(),
                Tela.PonteH3D => Abrir<ModeloApresentacaoConfiguracaoPulverizacaoPonteHVeiculoGuia3D>(),
                Tela.Transistor => Abrir<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia>(),
                _ => Abrir<ModeloApresentacaoConfiguracaoPulverizacaoTransistorVeiculoGuia3D>(),
            };
            // The configuration screen pushes its navigation screen, so after Abrir the top is the
            // navigation screen, not Configuracao.
            Navegacao = Ambiente.Topo!;
            // The H-bridge 3D screen keeps Inicializar for its view instead of running it.
            if (tela == Tela.PonteH3D)
                Executar(Navegacao.ComandoInicializar);
        }

        private ModeloApresentacaoConfiguracaoPulverizacaoVeiculo Abrir<TConfiguracao>() where TConfiguracao : ModeloApresentacaoConfiguracaoPulverizacaoVeiculo
            => Ambiente.Abrir<TConfiguracao, SessaoDoDispositivo, Void>(Ambiente.Armazem.Sessao!);

        public void Executar(object comando) => Ambiente.Executar((ICommand)comando);

        /// <summary>
        /// Read fresh at each access; both controllers must exist, or the null-forgiving access
        /// throws.
        /// </summary>
        public (bool Pulv, bool Veiculo) Status => (Pulv.Controlador!.StatusControlador.Status, Veiculo.Controlador!.StatusControlador.Status);

        /// <summary>Switches both on through the handed-in command, runs the button, checks what opened and goes back.</summary>
        public (bool, bool) LigarEAbrir(object botao, Type telaEsperada)
        {
            // The toggle must leave both on before the button runs, so the returned pair shows
            // what the opened screen changed.
            Executar(Navegacao.ComandoAlterarStatus);
            Assert.Equal((true, true), Status);
            Executar(botao);
            var aberta = Ambiente.Topo!;
            Assert.IsType(telaEsperada, aberta);
            // Taken while the opened screen is on top, before going back can change it.
            var status = Status;
            Executar(((dynamic)aberta).ComandoVoltar);
            Assert.Same(Navegacao, Ambiente.Topo);
            return status;
        }
    }

    [Theory]
    [InlineData(Tela.PonteH)]
    [InlineData(Tela.PonteH3D)]
    [InlineData(Tela.Transistor)]
    [InlineData(Tela.Transistor3D)]
    public void J7_Comandos_entregues_ligam_cortam_enviam_e_sair_finaliza(Tela tela)
    {
        var c = new Cenario(tela);
        Assert.True(c.Pulv.Inicializado && c.Veiculo.Inicializado);
        var dispositivos = c.Ambiente.Host.Container.Resolver<MonitorDispositivos>().MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao;
        // The vehicle device is listed but hidden, and the spraying device uses the sprayer's
        // ascending legend.
        Assert.False(dispositivos.Single(d => d.Identidade.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Veiculo).Visivel);
        Assert.IsType<LegendaAscendingCustomStrategySprayer>(dispositivos.Single(d => d.Identidade.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao).ColecaoTelemetriaContinua.Legenda);

        // One toggle switches both controllers on and section cut on; the screen's own flags are
        // not checked for the H-bridge 3D screen.
        c.Executar(c.Navegacao.ComandoAlterarStatus);
        c.Executar(c.Navegacao.ComandoAlterarCorteSecao);
        Assert.Equal((true, true), c.Status);
        Assert.True(c.Pulv.Controlador!.StatusControlador.CorteSecao && c.Veiculo.Controlador!.StatusControlador.CorteSecao);
        if (tela != Tela.PonteH3D)
            Assert.True(c.Navegacao.StatusControladores && c.Navegacao.StatusCorteSecao);
        c.Executar(c.Navegacao.ComandoAlterarStatus);
        Assert.Equal((false, false), c.Status);

        // The H-bridge 3D screen sends the telemetry time, the others the theoretical dose.
        if (tela == Tela.PonteH3D)
            c.Navegacao.TimeDose = 5f;
        else
            c.Navegacao.LitrosMinutos = 2.5f;
        // Kept as an ICommand so it can be run again after the controllers are finalized.
        ICommand enviar = tela == Tela.PonteH3D ? c.Navegacao.ComandoAlterarTime : c.Navegacao.ComandoAlterarComando;
        c.Executar(enviar);
        // Expects the value sent to reach the spraying model unchanged: 5 as telemetry time, or
        // 2.5 as theoretical dose.
        Assert.Equal(tela == Tela.PonteH3D ? 5f : 2.5f, tela == Tela.PonteH3D ? c.Pulv.TimeTelemetria : c.Pulv.DoseTeorica);
        Assert.Empty(c.Ambiente.Mensagens);

        // After ComandoFinalizar the same send fails and shows exactly one message: the error text
        // followed by ControladorNaoInicializado.
        c.Executar(c.Configuracao.ComandoFinalizar);
        c.Executar(enviar);
        Assert.Contains(PulvAplicativo.NavegacaoErroAoEnviarComando + "ControladorNaoInicializado", Assert.Single(c.Ambiente.Mensagens));

        // Leaving pops the navigation with nothing below, finalizes both controllers and empties
        // the working-device list captured above.
        c.Executar(c.Navegacao.ComandoSair);
        Assert.Null(c.Ambiente.Topo);
        Assert.False(c.Pulv.Inicializado || c.Veiculo.Inicializado);
        Assert.Empty(dispositivos);
    }

    [Theory]
    [InlineData(Tela.PonteH, true, true)]
    [InlineData(Tela.PonteH3D, false, false)]
    [InlineData(Tela.Transistor, true, true)]
    [InlineData(Tela.Transistor3D, true, true)]
    public void J7_Tanque_calibracao_e_simulacao_param_a_pulverizacao_e_a_lista_abre_com_o_trabalho(Tela tela, bool veiculoNoTanque, bool veiculoNaCalibracao)
    {
        var c = new Cenario(tela);
        // One flow-stopped alarm on the job, registered through the context, for the alarm list at
        // the end.
        c.Ambiente.Executar(() => c.Ambiente.Armazem.RegistrarAlarme(c.Trabalho.Identidade, FabricaIdentidadeAlarmePulverizacao.FluxoParado, DateTime.Now));

        // Each screen is expected to leave spraying off; whether the vehicle stays on depends on
        // the screen: on the H-bridge 3D screen neither tank nor calibration keeps it, and
        // simulation stops both everywhere.
        Assert.Equal((false, veiculoNoTanque), c.LigarEAbrir(c.Navegacao.ComandoConfiguracaoTanque, typeof(ModeloApresentacaoConfiguracaoTanque)));
        Assert.Equal((false, veiculoNaCalibracao), c.LigarEAbrir(c.Navegacao.ComandoTesteCalibrar, typeof(ModeloApresentacaoTesteDeCalibracao)));
        Assert.Equal((false, false), c.LigarEAbrir(c.Navegacao.ComandoSimularTrabalho, typeof(ModeloApresentacaoSimularVelocidade)));

        c.Executar(c.Navegacao.ComandoListaAlarmes);
        // The general alarm list opens with the single alarm registered above.
        Assert.Single(Assert.IsType<TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes>(c.Ambiente.Topo).PaginacaoAlarmes);
    }

    /// <summary>Writes one shapefile (with its .shx and .dbf) and gives the folder.</summary>
    private static string Escrever(string nome, Geometry geometria)
    {
        // A new temporary folder per call, so the two shapefiles of a test never share one;
        // WriteAllFeatures writes the .shx and .dbf beside the .shp, with one "id" attribute.
        var pasta = Directory.CreateTempSubdirectory("shp").FullName;
        Esri.Shapefile.WriteAllFeatures([new Feature(geometria, new AttributesTable { { "id", 1 } })], Path.Combine(pasta, nome + ".shp"));
        return pasta;
    }

    private static readonly GeometryFactory Geo = new();

    /// <summary>
    /// The shp path is queued before ComandoCarregarShp and the dbf before ComandoCarregarDbf,
    /// since each command dequeues one path through the dialog; the load command then works on what
    /// was chosen.
    /// </summary>
    private static void Importar(Cenario c, string shp, string dbf, object comando)
    {
        c.Arquivos.Enqueue(shp);
        c.Executar(c.Navegacao.ComandoCarregarShp);
        c.Arquivos.Enqueue(dbf);
        c.Executar(c.Navegacao.ComandoCarregarDbf);
        c.Executar(comando);
    }

    [Theory]
    [InlineData(Tela.PonteH)]
    [InlineData(Tela.PonteH3D)]
    [InlineData(Tela.Transistor)]
    [InlineData(Tela.Transistor3D)]
    public void J8_Importa_bordadura_e_linhas_de_um_par_shp_dbf(Tela tela)
    {
        // NetTopologySuite coordinates are (x = longitude, y = latitude); the closing point
        // repeats the first, giving a four-point ring.
        var talhao = Escrever("talhao", Geo.CreatePolygon([new(-47.1, -22.5), new(-47.1, -22.4), new(-47.0, -22.4), new(-47.1, -22.5)]));
        // Two parallel east-west lines, at latitudes -22.5 and -22.49.
        var linhas = Escrever("linhas", Geo.CreateMultiLineString([
            Geo.CreateLineString([new(-47.1, -22.5), new(-47.0, -22.5)]), Geo.CreateLineString([new(-47.1, -22.49), new(-47.0, -22.49)])]));
        var c = new Cenario(tela);

        // Names that do not match import nothing and keep the chosen files.
        Importar(c, Path.Combine(talhao, "talhao.shp"), Path.Combine(linhas, "linhas.dbf"), c.Navegacao.ComandoCarregarBordaduraImportada);
        Assert.False(c.Navegacao.CarregarShapeImportadoBoolean);
        Assert.Null(c.Trabalho.Bordadura);
        Assert.Equal("talhao.shp", c.Navegacao.NomeShpFile);

        Importar(c, Path.Combine(talhao, "talhao.shp"), Path.Combine(talhao, "talhao.dbf"), c.Navegacao.ComandoCarregarBordaduraImportada);
        // The ring keeps its four points, and the stored points are ordered (latitude, longitude):
        // (-47.0, -22.4) becomes (-22.4, -47.0).
        Assert.Equal(4, c.Trabalho.Bordadura!.Value.Length);
        Assert.Contains(new Position2D(new ArcDegree(-22.4), new ArcDegree(-47.0)), c.Trabalho.Bordadura.Value.Points);
        // A successful import clears the chosen shp name.
        Assert.Equal("", c.Navegacao.NomeShpFile);

        Importar(c, Path.Combine(linhas, "linhas.shp"), Path.Combine(linhas, "linhas.dbf"), c.Navegacao.ComandoCarregarLinhasImportadas);
        Assert.Equal(2, c.Trabalho.Linhas.Length);
        // The second line's first point, (-47.1, -22.49), read back as latitude -22.49 and
        // longitude -47.1.
        Assert.Equal(new Position2D(new ArcDegree(-22.49), new ArcDegree(-47.1)), c.Trabalho.Linhas[1].Points[0]);
        Assert.Empty(c.Ambiente.Mensagens);

        // Lines loaded as a boundary give one not-a-polygon message and leave the earlier
        // four-point boundary in place.
        Importar(c, Path.Combine(linhas, "linhas.shp"), Path.Combine(linhas, "linhas.dbf"), c.Navegacao.ComandoCarregarBordaduraImportada);
        Assert.Contains(PulvAplicativo.ArquivoSelecionadoNaoEhPoligono, Assert.Single(c.Ambiente.Mensagens));
        Assert.Equal(4, c.Trabalho.Bordadura!.Value.Length);
    }

    [Fact]
    public void J16_Lista_de_alarmes_da_ponte_H_junta_por_hora_e_o_reset_de_um_controlador_guarda_os_do_outro()
    {
        var ambiente = new Ambiente();
        var trabalho = ambiente.Armazem.CriarTrabalho("Talhão 1");
        ambiente.Armazem.Sessao!.Comando.IdentidadeTrabalho = trabalho.Identidade;
        // Only the time of day is used: the list shows times, newest first.
        var hora = new DateTime(2026, 5, 1, 8, 0, 0);
        void Registrar(int minuto, IdentidadeAlarme alarme, bool resumido = false)
            => ambiente.Executar(() => ambiente.Armazem.RegistrarAlarme(trabalho.Identidade, alarme, hora.AddMinutes(minuto), resumido));
        // Three full alarms at minutes 0 to 2 (spraying, vehicle, spraying) and two summarized
        // ones at minutes 3 and 4 (spraying, vehicle).
        Registrar(0, FabricaIdentidadeAlarmePulverizacao.FluxoParado);
        Registrar(1, FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima);
        Registrar(2, FabricaIdentidadeAlarmePulverizacao.DoseAltas);
        Registrar(3, FabricaIdentidadeAlarmePulverizacao.DoseBaixada, true);
        Registrar(4, FabricaIdentidadeAlarmeVeiculo.DesvioTrajetoria, true);

        var tela = ambiente.Abrir<PonteHVeiculoGuia.ModeloApresentacaoListaDeAlarmes, Void, Void>(default);
        // Both controllers' full and summarized alarms are merged into one list ordered by time,
        // latest first.
        Assert.Equal(["08:04:00", "08:03:00", "08:02:00", "08:01:00", "08:00:00"], tela.PaginacaoAlarmes.Select(a => a.Time));

        // Clearing the H-bridge controller's full list, run through the context like the commands,
        // drops only minutes 0 and 2; the vehicle's alarms and the spraying summary stay.
        ambiente.Contexto.Executar(tela.ModeloAplicacaoControladorPulverizacaoPonteH.ListaApontamentoAlarmes.Clear);
        Assert.Equal(["08:04:00", "08:03:00", "08:01:00"], tela.PaginacaoAlarmes.Select(a => a.Time));
        // Clearing the vehicle's summarized list then drops minute 4 alone.
        ambiente.Contexto.Executar(tela.ModeloAplicacaoControladorVeiculoGuia.ListaApontamentoAlarmesResumido.Clear);
        Assert.Equal(["08:03:00", "08:01:00"], tela.PaginacaoAlarmes.Select(a => a.Time));
    }

    [Fact]
    public void J16_Tanque_da_ponte_H_acompanha_o_nivel_abastecido()
    {
        var ambiente = new Ambiente();
        ambiente.Armazem.AplicandoPulverizacao = true;
        // H-bridge capacity 200, set before the tank screen opens.
        ambiente.Armazem.ControladoresPulverizacao[IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH] = new ParametroTipoAplicacaoPulverizacao { CapacidadeDoTanque = 200 };
        var tela = ambiente.Abrir<ModeloApresentacaoConfiguracaoTanquePonteHVeiculoGuia, Void, Void>(default);

        // The refuelling screen is pushed over the H-bridge tank screen with the H-bridge
        // controller type.
        var abastecer = ambiente.Abrir<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>(
            Tuple.Create(new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Pulverizacao, (ushort)IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH), 0f));
        abastecer.LitrosParaAdicionarNoTanque = 50;
        ambiente.Executar(abastecer.AbastecerTanque);
        // The bar follows the fill as a percentage: 50 added to a capacity of 200 gives 25.
        Assert.Equal(25, tela.ProgressBarValue);
    }
}
