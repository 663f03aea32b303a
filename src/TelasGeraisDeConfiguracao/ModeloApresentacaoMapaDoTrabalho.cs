/*
 * Shows one spraying job on a 3D map, with totals and averages taken from its recorded data.
 * OnRunStarting takes the job identity, looks up the device session and adds the indicators of the
 * job's work sessions into bound properties. When the view assigns Mapa3DInterface, a background
 * task registers a map, draws the job's boundary, paints each spraying section as a polygon valued
 * by its dose error, reads the vehicle records for the row spacing, and frames the camera on the
 * result. All map work goes through the bus using the identity held in identidadeMapa, and the
 * zoom, legend and framing commands return early until that map exists. The telemetry extents
 * gathered while painting are shared state that the framing step reads afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using System.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using AvisosTelemetriaContinua = Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.AvisosTelemetriaContinua;
using Dados = Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Controladores.Mensagens;
using Solribex.Threading;
using System.Collections.Generic;
using System.Collections;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao
{
    public partial class ModeloApresentacaoMapaDoTrabalho : PresentationModelBase<IdentidadeTrabalho, Void>
    {
        private readonly Bus bus;
        private readonly NavigationController navigationController;
        private readonly SynchronizationContext synchronizationContext;
        private readonly MessageDialog messageDialog;

        /// <summary>
        /// Job identity received in OnRunStarting; every job, session and telemetry query below is
        /// scoped to it.
        /// </summary>
        private IdentidadeTrabalho identidadeTrabalho;
        /// <summary>
        /// Null until CadastrarMapa succeeds; each map command checks it first and returns early
        /// while it is null.
        /// </summary>
        private IdentidadeMapa identidadeMapa;
        private IMapa3DLight mapa3DInterface;
        /// <summary>
        /// Layer that holds the section polygons, set in PreencherTelemetriasContinuas;
        /// AlterarLegenda and the framing's view-distance step skip their work while it is null.
        /// </summary>
        private IdentidadeMapaLayerImutavel identidadeMapaLayerImutavel;
        /// <summary>
        /// Filled by OnRunStarting; its device identity is part of every bus query for the job.
        /// </summary>
        private SessaoDoDispositivo sessaoDoDispositivo;
        /// <summary>
        /// Job boundary kept by DesenharContorno; when present it gives the projection origin for
        /// the sections and widens the framed box.
        /// </summary>
        private GeoPolygon2D? contornoTrabalho;

        /// <summary>
        /// Bounding box, in metres, of the section polygons painted so far, in the frame of the
        /// shared projection origin. Because all four start at 0, the box always contains (0, 0);
        /// with no painted section they all stay 0, so the framing's width and height test fails.
        /// </summary>
        private double telemetriaMaxY = 0;
        private double telemetriaMinY = 0;
        private double telemetriaMinX = 0;
        private double telemetriaMaxX = 0;

        private ICommand comandoVoltar;
        private ICommand comandoAlterarLegenda;
        private ICommand comandoEnquadrarView;
        private ICommand comandoZoomIn;
        private ICommand comandoZoomOut;
        /// <summary>
        /// Bound values: the averages are posted from the telemetry passes and the areas and
        /// product are added up from the work session indicators.
        /// </summary>
        private float mediaVelocidade;
        private float mediaErroDose;
        private float produtosAplicados;
        private float areaPecorrida;
        private float areaTotal;
        private float distEntreLinhas;
        private float mediaLitrosMinutos;
        private bool isAlterarLegendaEnabled;
        /// <summary>
        /// TaskAlterarLegenda divides these thresholds by 100 to get the middle and top legend
        /// stops; the defaults 5 and 10 give stops at 0.05 and 0.10.
        /// </summary>
        private float erroEntreLinhasDe = 5f;
        private float erroEntreLinhasAte = 10f;

        /// <summary>
        /// Stores its dependencies and builds the commands. Nothing is queried until OnRunStarting,
        /// and no map is touched until Mapa3DInterface is set.
        /// </summary>
        public ModeloApresentacaoMapaDoTrabalho(
            Bus bus,
            NavigationController navigationController,
            SynchronizationContext synchronizationContext,
            ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
            MessageDialog messageDialog)
        {
            this.bus = bus;
            this.navigationController = navigationController;
            this.synchronizationContext = synchronizationContext;

            this.ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            this.messageDialog = messageDialog;

            // Each command wraps one of the Task methods below and is created with the
            // SwitchToSynchronizationContext behaviour.
            this.ComandoVoltar = new SynchronizedCommand(TaskBtnVoltar, SynchronizationBehavior.SwitchToSynchronizationContext);
            this.ComandoEnquadrarView = new SynchronizedCommand(TaskEnquadrarView, SynchronizationBehavior.SwitchToSynchronizationContext);
            this.ComandoAlterarLegenda = new SynchronizedCommand(TaskAlterarLegenda, SynchronizationBehavior.SwitchToSynchronizationContext);
            this.ComandoZoomIn = new SynchronizedCommand(TaskZoomIn, SynchronizationBehavior.SwitchToSynchronizationContext);
            this.ComandoZoomOut = new SynchronizedCommand(TaskZoomOut, SynchronizationBehavior.SwitchToSynchronizationContext);
        }

        /// <summary>
        /// As with every bindable property here, a value equal to the current one is ignored, and
        /// PropertyChanged is raised only on a real change.
        /// </summary>
        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                if (Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged("ComandoVoltar");
            }
        }

        public ICommand ComandoAlterarLegenda
        {
            get => comandoAlterarLegenda;
            set
            {
                if (Equals(comandoAlterarLegenda, value)) return;
                comandoAlterarLegenda = value;
                OnPropertyChanged("ComandoAlterarLegenda");
            }
        }

        public ICommand ComandoEnquadrarView
        {
            get => comandoEnquadrarView;
            set
            {
                if (Equals(comandoEnquadrarView, value)) return;
                comandoEnquadrarView = value;
                OnPropertyChanged("ComandoEnquadrarView");
            }
        }

        public ICommand ComandoZoomIn
        {
            get => comandoZoomIn;
            set
            {
                if (Equals(comandoZoomIn, value)) return;
                comandoZoomIn = value;
                OnPropertyChanged("ComandoZoomIn");
            }
        }

        public ICommand ComandoZoomOut
        {
            get => comandoZoomOut;
            set
            {
                if (Equals(comandoZoomOut, value)) return;
                comandoZoomOut = value;
                OnPropertyChanged("ComandoZoomOut");
            }
        }

        /// <summary>
        /// Floats are compared exactly, so any change, however small, raises a notification.
        /// </summary>
        public float MediaVelocidade
        {
            get => mediaVelocidade;
            set
            {
                if (mediaVelocidade == value) return;
                mediaVelocidade = value;
                OnPropertyChanged("MediaVelocidade");
            }
        }

        public float MediaErroDose
        {
            get => mediaErroDose;
            set
            {
                if (mediaErroDose == value) return;
                mediaErroDose = value;
                OnPropertyChanged("MediaErroDose");
            }
        }

        public float ProdutosAplicados
        {
            get => produtosAplicados;
            set
            {
                if (produtosAplicados == value) return;
                produtosAplicados = value;
                OnPropertyChanged("ProdutosAplicados");
            }
        }

        public float AreaPecorrida
        {
            get => areaPecorrida;
            set
            {
                if (areaPecorrida == value) return;
                areaPecorrida = value;
                OnPropertyChanged("AreaPecorrida");
            }
        }

        public float AreaTotal
        {
            get => areaTotal;
            set
            {
                if (areaTotal == value) return;
                areaTotal = value;
                OnPropertyChanged("AreaTotal");
            }
        }

        public float DistEntreLinhas
        {
            get => distEntreLinhas;
            set
            {
                if (distEntreLinhas == value) return;
                distEntreLinhas = value;
                OnPropertyChanged("DistEntreLinhas");
            }
        }

        public float MediaLitrosMinutos
        {
            get => mediaLitrosMinutos;
            set
            {
                if (mediaLitrosMinutos == value) return;
                mediaLitrosMinutos = value;
                OnPropertyChanged("MediaLitrosMinutos");
            }
        }

        /// <summary>
        /// Setting a non-null view starts the whole map build on a thread-pool task, and the setter
        /// does not wait for it. Setting null only stores the null and leaves any registered map in
        /// place.
        /// </summary>
        public IMapa3DLight Mapa3DInterface
        {
            get => mapa3DInterface;
            set
            {
                if (Equals(mapa3DInterface, value)) return;
                mapa3DInterface = value;
                OnPropertyChanged("Mapa3DInterface");

                // Each new non-null view registers a further map and overwrites identidadeMapa
                // with that map's identity.
                if (mapa3DInterface != null)
                {
                    // Nothing awaits this task, so the setter returns at once, and any exception
                    // thrown inside stays in the task.
                    var task = Task.Run(async () =>
                    {
                        var resultado = await CadastrarMapa().WithSync();

                        // A failed registration has already shown its dialog, and the rest of the
                        // build is skipped.
                        if (resultado)
                        {
                            if (identidadeMapa != null)
                            {
                                // Hides the map grid; the returned warning is not checked.
                                var ignore = await bus.Send(new AlterarVisibilidadeGrid(identidadeMapa, false, false)).NoSync();
                            }

                            // The contour is read before the telemetry, which is projected from
                            // the contour's origin, and the framing waits for both, so it sees the
                            // contour and the filled telemetry extents.
                            _ = ConfigurarCamara();
                            await DesenharContorno();
                            await PreencherTelemetriasContinuas();
                            _ = TaskEnquadrarView();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Black with alpha 102 of 255, about 40 percent opaque.
        /// </summary>
        public System.Drawing.Color BorderColor { get; } = System.Drawing.Color.FromArgb(102, 0, 0, 0);

        /// <summary>
        /// A change of either threshold sets IsAlterarLegendaEnabled before the property itself is
        /// announced; the map legend is rebuilt only when TaskAlterarLegenda runs.
        /// </summary>
        public float ErroEntreLinhasDe
        {
            get => erroEntreLinhasDe;
            set
            {
                if (erroEntreLinhasDe == value) return;
                erroEntreLinhasDe = value;
                OnErroEntreLinhasDeChanged();
                OnPropertyChanged("ErroEntreLinhasDe");
            }
        }

        public float ErroEntreLinhasAte
        {
            get => erroEntreLinhasAte;
            set
            {
                if (erroEntreLinhasAte == value) return;
                erroEntreLinhasAte = value;
                OnErroEntreLinhasAteChanged();
                OnPropertyChanged("ErroEntreLinhasAte");
            }
        }

        /// <summary>
        /// Both threshold change handlers below set it to true.
        /// </summary>
        public bool IsAlterarLegendaEnabled
        {
            get => isAlterarLegendaEnabled;
            set
            {
                if (isAlterarLegendaEnabled == value) return;
                isAlterarLegendaEnabled = value;
                OnPropertyChanged("IsAlterarLegendaEnabled");
            }
        }

        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

        /// <summary>
        /// Runs with the job chosen by the caller. The totals are filled only when the device
        /// session is found. Otherwise an error dialog is shown and the totals keep the values just
        /// reset; the map build later checks sessaoDoDispositivo for null before any query.
        /// </summary>
        protected override async Task OnRunStarting(IdentidadeTrabalho input)
        {
            identidadeTrabalho = input;
            // Summed anew on every run.
            AreaPecorrida = ProdutosAplicados = 0;

            // The device session supplies the device identity that each later query needs.
            var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (!consulta.TryGetValue(out sessaoDoDispositivo, out var aviso))
            {
                await messageDialog.ShowAsync(
                    PulvAplicativo.ModeloMapaDoTrabalhoNaoPossivelObterSessaoDispositivo,
                    PulvAplicativo.Erro,
                    EventLevel.Error,
                    MessageDialogResult.OK).WithSync();
            }
            else
            {
                await FuncaoIndicadoresPulverizacao().WithSync();
            }
        }

        /// <summary>
        /// Reads the job's spraying work sessions and adds each session's indicators into the
        /// totals. Only the first page is requested, with at most 100 sessions, so sessions beyond
        /// the hundredth are not counted.
        /// </summary>
        private async Task FuncaoIndicadoresPulverizacao()
        {
            var obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao = new ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(
                 sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                 new Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao(identidadeTrabalho,
                         Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao),
                 indicePagina: 0,
                 tamanhoPagina: 100,
                 mostrarApenasPorIndice: false);

            var consulta = await bus.Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao).WithSync();

            // On failure the warning's text is appended to the message and nothing is added.
            if (!consulta.TryGetValue(out var sessaoTrabalho, out var aviso))
            {
                await messageDialog.ShowAsync(
                    PulvAplicativo.SessoesTrabalhoNaoEncontradas + aviso.ToString(),
                    null,
                    EventLevel.Error,
                    MessageDialogResult.OK).WithSync();
                return;
            }

            // Sessions are processed in the order returned. The order matters for AreaTotal, which
            // is replaced rather than added.
            foreach (var sessaoDeTrabalho in sessaoTrabalho.Itens)
            {
                SomaIndicadoresPulverizacao(new IndicadoresPulverizacao(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores));
            }
        }

        /// <summary>
        /// Covered area and applied product accumulate across calls, while AreaTotal takes the
        /// latest session's value. Example: two sessions with 2.5 and 1.5 hectares covered, and
        /// total areas 10 then null, leave AreaPecorrida at 4 and AreaTotal at 0.
        /// </summary>
        private void SomaIndicadoresPulverizacao(IndicadoresPulverizacao indicadoresPulverizacao)
        {
            // Null indicators count as 0. The totals start from the values OnRunStarting reset.
            AreaPecorrida = AreaPecorrida + (indicadoresPulverizacao.AreaPercorridaHectare ?? 0);
            // Overwritten, not added: after the loop it holds the last session's total area, or 0
            // if that session had none.
            AreaTotal = indicadoresPulverizacao.AreaTotal ?? 0;
            ProdutosAplicados = ProdutosAplicados + (indicadoresPulverizacao.ProdutoAplicado ?? 0);
        }

        /// <summary>
        /// Registers the view's map on the bus and keeps its identity in identidadeMapa for all
        /// later map commands. Returns false, after an error dialog, when the bus gives back no
        /// identity.
        /// </summary>
        private async Task<bool> CadastrarMapa()
        {
            identidadeMapa = await bus.Send(new CadastrarMapa(Mapa3DInterface)).WithSync();
            if (identidadeMapa == null)
            {
                // This runs on the Task.Run thread, so it switches to the stored synchronization
                // context before showing the dialog.
                await synchronizationContext.SwitchTo();

                var result = await messageDialog.ShowAsync(
                    PulvAplicativo.ModeloMapaDoTrabalhoNaoPossivelCadastrarMapa,
                    PulvAplicativo.Erro,
                    EventLevel.Error,
                    MessageDialogResult.OK).WithSync();
            }

            return identidadeMapa != null;
        }

        /// <summary>
        /// Turns perspective off and selects vehicle 255 on the map. The caller does not await it,
        /// so these two sends overlap with drawing the contour.
        /// </summary>
        private async Task ConfigurarCamara()
        {
            if (identidadeMapa == null)
            {
                return;
            }
            var ignore = await bus.Send(new LigarPerspectiva(identidadeMapa, false)).NoSync();
            ignore = await bus.Send(new SelecionarVeiculo(new Solribex.Mapa.Mensagens.Veiculos.Dados.IdentidadeMapaVeiculo(identidadeMapa, 255))).NoSync();
        }

        /// <summary>
        /// Returns without drawing, and leaves contornoTrabalho null, when there is no map or
        /// session, when the job cannot be read, or when it has no boundary.
        /// </summary>
        private async Task DesenharContorno()
        {
            // The boundary is the one imported on the navigation screens and kept with the job. It
            // is kept for the framing and drawn on a layer of its own, projected from its own
            // first vertex as the framing projects it.
            if (identidadeMapa == null || sessaoDoDispositivo == null) return;
            // Reads the job record for its boundary, using the same device and job as the other
            // queries.
            var consulta = await bus.Send(new ObterTrabalho(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, identidadeTrabalho)).NoSync();
            if (!consulta.TryGetValue(out var trabalho, out _) || trabalho.Bordadura is not { } bordadura) return;

            // Stored before its layer is registered, so the section projection and the framing use
            // the boundary even if registering the layer fails.
            contornoTrabalho = bordadura;
            // This layer is separate from the sections' layer; if it cannot be registered, the
            // boundary is not drawn.
            var identidadeLayerContorno = await bus.Send(new CadastrarLayerImutavel(identidadeMapa, LayerType.POLYGON_2D)).NoSync();
            if (identidadeLayerContorno == null) return;
            // The boundary is added with value 0. bordadura[0] requires at least one vertex to set
            // its projection origin.
            var ignore = await bus.Send(new CadastrarPoligonoImutavel(identidadeLayerContorno,
                bordadura.ToUtm(new UtmZoneRelative(bordadura[0])).ToMetrePolygon(), 0)).NoSync();
            // Redraws so the boundary shows before the section painting starts.
            ignore = await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        }

        /// <summary>
        /// Fetches all spraying telemetry of the job in one page, paints each section as a polygon
        /// on a new immutable layer, widens the telemetry extents and posts the per-section
        /// averages. It stops without a message when the query fails, its warning is not Sucesso,
        /// or no section has geometry. In that case the vehicle pass is not run either.
        /// </summary>
        private async Task PreencherTelemetriasContinuas()
        {
            if (identidadeMapa != null && sessaoDoDispositivo != null)
            {
                var consulta = await bus.Send(new ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao(
                    sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    new Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao(identidadeTrabalho,
                         Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Pulverizacao),
                    indicePagina: 0,
                    tamanhoPagina: int.MaxValue,
                    ignorarMismatchVersao: false,
                    omitirGeometrias: false)).NoSync();

                // Both a value and a Sucesso warning are needed; any other warning leaves the map
                // without sections.
                if (consulta.TryGetValue(out var paginaTelemetriasContinua, out var aviso) && aviso == AvisosTelemetriaContinua.Sucesso)
                {
                    // Null items are dropped and the result is copied into an array once, because
                    // it is enumerated twice below.
                    IEnumerable<Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados.TelemetriaContinuaGeometria> telemetrias = paginaTelemetriasContinua.Itens.Where(x => x != null).ToArray();

                    // Looks for the first section with at least one vertex. Only when one exists
                    // is a layer created and anything painted.
                    var primeiraTelemetriaComSecoes = telemetrias.SelectMany(t => t.Secoes)
                    .FirstOrDefault(s => s.Geometria.Length > 0);

                    if (primeiraTelemetriaComSecoes != null)
                    {
                        var identidadeMapaLayerImutavelConsult = await bus.Send(new CadastrarLayerImutavel(identidadeMapa, LayerType.POLYGON_2D)).NoSync();
                        if (identidadeMapaLayerImutavelConsult != null)
                        {
                            identidadeMapaLayerImutavel = identidadeMapaLayerImutavelConsult;

                            if (identidadeMapaLayerImutavel != null)
                            {
                                // Starting view distance for the layer; TaskEnquadrarView later
                                // replaces it with the padding it computes.
                                var ignore = await bus.Send(new AlterarDistanciaDeVizualizacaoLayerImutavel(identidadeMapaLayerImutavel, 1000f)).NoSync();
                                // All section polygons are projected relative to one origin: the
                                // first vertex of the job's contour, from which the contour is drawn
                                // and framed, or without one the first vertex of the first section
                                // that has geometry. This keeps their metre coordinates, and the
                                // extents built from them, in one shared frame with the contour.
                                UtmZoneRelative p = new UtmZoneRelative(contornoTrabalho?[0] ?? primeiraTelemetriaComSecoes.Geometria[0]);
                                // Counts every section. A section lacking a sensor adds 0 to that
                                // total but is still counted, so it pulls the average down.
                                int contSecoes = 0;
                                float totalLitrosPorMinuto = 0;
                                float totalErroDaDose = 0;
                                float totalVelocidade = 0;
                                foreach (var telemetria in telemetrias)
                                {
                                    foreach (var geoWithSection in telemetria.Secoes)
                                    {
                                        contSecoes++;
                                        // Each lookup takes the first reading with the matching
                                        // sensor identity; with no such reading the value is 0.
                                        var litroMinuto = geoWithSection.ColecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorPulverizacao.LitrosPorMinuto);
                                        var litroMinutoValor = litroMinuto != null ? litroMinuto.Valor : 0;
                                        var erroDose = geoWithSection.ColecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem);
                                        var erroDoseValor = erroDose != null ? erroDose.Valor : 0;
                                        var velocidade = geoWithSection.ColecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorPulverizacao.Velocidade);
                                        var velocidadeValor = velocidade != null ? velocidade.Valor : 0;
                                        // Projects the section's vertices into metres relative to
                                        // the shared origin p; the extremes below grow the
                                        // telemetry box.
                                        var polygon = geoWithSection.Geometria.ToUtm(p).ToMetrePolygon();
                                        var Ymin = polygon.PolyLine2D.Points.Min(p => p.Y);
                                        var Ymax = polygon.PolyLine2D.Points.Max(p => p.Y);
                                        var Xmin = polygon.PolyLine2D.Points.Min(p => p.X);
                                        var Xmax = polygon.PolyLine2D.Points.Max(p => p.X);

                                        // Example: a section spanning x from -3 to 40, with the
                                        // box at 0..25, leaves telemetriaMinX at -3 and
                                        // telemetriaMaxX at 40.
                                        telemetriaMaxY = ((Ymax > telemetriaMaxY) ? Ymax : telemetriaMaxY);
                                        telemetriaMinY = ((Ymin < telemetriaMinY) ? Ymin : telemetriaMinY);
                                        telemetriaMinX = ((Xmin < telemetriaMinX) ? Xmin : telemetriaMinX);
                                        telemetriaMaxX = ((Xmax > telemetriaMaxX) ? Xmax : telemetriaMaxX);
                                        // Each polygon is registered with its dose error as its
                                        // value. The send is not awaited, so the loop does not
                                        // wait for each registration.
                                        _ = bus.Send(new CadastrarPoligonoImutavel(identidadeMapaLayerImutavel, polygon, erroDoseValor)).NoSync();
                                        totalLitrosPorMinuto = totalLitrosPorMinuto + litroMinutoValor;
                                        totalErroDaDose = totalErroDaDose + erroDoseValor;
                                        totalVelocidade = totalVelocidade + velocidadeValor;
                                    }
                                }
                                // Applies the threshold legend now that the section layer exists;
                                // with the thresholds in the wrong order it shows an error
                                // instead.
                                await TaskAlterarLegenda().NoSync();
                                // Skipped when no section was counted, which avoids dividing by
                                // zero.
                                if (contSecoes > 0)
                                {
                                    // Posted to the synchronization context so the property
                                    // changes are raised there rather than on this worker thread.
                                    // Example: three sections with flow readings 10, 20 and none
                                    // give MediaLitrosMinutos = 30 / 3 = 10.
                                    synchronizationContext.Post(_ =>
                                    {
                                        MediaLitrosMinutos = totalLitrosPorMinuto / contSecoes;
                                        MediaVelocidade = totalVelocidade / contSecoes;
                                        MediaErroDose = totalErroDaDose / contSecoes;
                                    }, null);
                                }
                                // The vehicle pass runs only after a spraying pass that painted
                                // sections, so DistEntreLinhas stays unchanged for a job with no
                                // painted section.
                                await PreencherTelemetriasContinuasVeiculo().WithSync();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the vehicle telemetry of the same job and averages the row distance over all its
        /// sections, with a missing reading counted as 0. It paints nothing and leaves the
        /// telemetry extents alone.
        /// </summary>
        private async Task PreencherTelemetriasContinuasVeiculo()
        {
            if (identidadeMapa != null && sessaoDoDispositivo != null)
            {
                var consulta = await bus.Send(new ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao(
                    sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    new Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao(identidadeTrabalho,
                         Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Veiculo),
                    indicePagina: 0,
                    tamanhoPagina: int.MaxValue,
                    ignorarMismatchVersao: false,
                    omitirGeometrias: false)).NoSync();

                // Same success rule as the spraying pass: a value and a Sucesso warning.
                if (consulta.TryGetValue(out var paginaTelemetriasContinua, out var aviso) && aviso == AvisosTelemetriaContinua.Sucesso)
                {
                    IEnumerable<Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados.TelemetriaContinuaGeometria> telemetrias = paginaTelemetriasContinua.Itens.Where(x => x != null).ToArray();
                    var primeiraTelemetriaComSecoes = telemetrias.SelectMany(t => t.Secoes)
                    .FirstOrDefault(s => s.Geometria.Length > 0);

                    // As in the spraying pass, nothing is averaged unless some section has
                    // geometry.
                    if (primeiraTelemetriaComSecoes != null)
                    {
                        // This origin comes from the vehicle data's own first vertex, not from the
                        // boundary.
                        UtmZoneRelative p = new UtmZoneRelative(primeiraTelemetriaComSecoes.Geometria[0]);
                        int contSecoes = 0;
                        float totalDistancia = 0;
                        float totalVelocidade = 0;
                        foreach (var telemetria in telemetrias)
                        {
                            foreach (var geoWithSection in telemetria.Secoes)
                            {
                                // Every section is counted, whatever sensors it carries.
                                contSecoes++;
                                var distancia = geoWithSection.ColecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorVeiculo.DistanciaLinha);
                                var distanciaValor = distancia != null ? distancia.Valor : 0;
                                var velocidade = geoWithSection.ColecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorVeiculo.Velocidade);
                                var velocidadeValor = velocidade != null ? velocidade.Valor : 0;

                                totalDistancia = totalDistancia + distanciaValor;
                                totalVelocidade = totalVelocidade + velocidadeValor;
                            }
                        }
                        // Applies the threshold legend again, on the section layer created by the
                        // spraying pass.
                        await TaskAlterarLegenda().NoSync();
                        if (contSecoes > 0)
                        {
                            // Example: four sections with distances 0.5, 0.5, 0.5 and none give
                            // DistEntreLinhas = 1.5 / 4 = 0.375.
                            synchronizationContext.Post(_ =>
                            {
                                DistEntreLinhas = totalDistancia / contSecoes;
                            }, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a three-stop legend from the thresholds and sends it to the section layer. A
        /// lower threshold above the upper one shows an error and keeps the current legend; equal
        /// thresholds are accepted.
        /// </summary>
        private async Task TaskAlterarLegenda()
        {
            if (ErroEntreLinhasDe > ErroEntreLinhasAte)
                await messageDialog.ShowAsync(
                    PulvAplicativo.ModeloMapaDoTrabalhoDistanciaEsquerdaMenorQueDireita,
                    PulvAplicativo.Erro,
                    EventLevel.Error,
                    MessageDialogResult.OK).WithSync();
            else
            {
                // Stops at 0, ErroEntreLinhasDe / 100 and ErroEntreLinhasAte / 100, with
                // Colors.Green passed first. The defaults 5 and 10 give stops at 0, 0.05 and 0.10.
                var legenda = new LegendaCustomColorCustomValuesStrategy(Colors.Green,
                    [
                        (0f , new Solribex.Mathematics.Model.Drawing.Color(255, 0, 255, 0)),
                        (ErroEntreLinhasDe / 100f, new Solribex.Mathematics.Model.Drawing.Color(255, 255, 255, 0)),
                        (ErroEntreLinhasAte / 100f,new Solribex.Mathematics.Model.Drawing.Color(255,255, 0, 0))
                    ]);
                await AlterarLegenda(legenda).WithSync();
            }
        }

        private async Task AlterarLegenda(LegendWithPaint legenda)
        {
            // The legend belongs to the immutable layer, and that layer exists only after
            // PreencherTelemetriasContinuas has found at least one section with geometry. Until
            // then, changing the legend has no effect.
            if (identidadeMapaLayerImutavel == null) return;
            // The map is redrawn after the legend is replaced, so it is drawn again with the new
            // legend.
            var ignore = await bus.Send(new AlterarLegendaImutavel(identidadeMapaLayerImutavel, legenda)).NoSync();
            ignore = await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        }

        /// <summary>
        /// Unregisters the map and then leaves the screen. A failed unregistration shows the
        /// warning and keeps the user on the screen, with the map still registered.
        /// </summary>
        private async Task TaskBtnVoltar()
        {
            // Without a registered map there is nothing to unregister, and the screen is left at once.
            var avisos = identidadeMapa == null ? AvisosMapa.Sucesso : await bus.Send(new DescadastrarMapa(identidadeMapa)).WithSync();

            if (avisos != AvisosMapa.Sucesso)
            {
                await messageDialog.ShowAsync(
                    PulvAplicativo.ModeloMapaDoTrabalhoNaoPossivelDescadastrarMapa + avisos.ToString(),
                    PulvAplicativo.Erro,
                    EventLevel.Error,
                    MessageDialogResult.OK).WithSync();
                return;
            }

            // Pops this model off the navigation stack only once the map is gone.
            await navigationController.PopAsync<IdentidadeTrabalho>(this).WithSync();
        }

        /// <summary>
        /// Sends a zoom-in request and redraws; does nothing before the map exists.
        /// </summary>
        private async Task TaskZoomIn()
        {
            if (identidadeMapa == null) return;
            var ignore = await bus.Send(new AlterarZoom(identidadeMapa, true)).NoSync();
            ignore = await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        }

        /// <summary>
        /// Sends a zoom-out request and redraws; does nothing before the map exists.
        /// </summary>
        private async Task TaskZoomOut()
        {
            if (identidadeMapa == null) return;
            var ignore = await bus.Send(new AlterarZoom(identidadeMapa, false)).NoSync();
            ignore = await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        }

        /// <summary>
        /// Fits an aerial view to the job. The box is the union of the boundary's extents and the
        /// painted sections' extents, or only the sections' box when there is no boundary. It is
        /// padded by 20 percent of its width and height, half on each side. The larger padding then
        /// becomes the section layer's view distance.
        /// </summary>
        private async Task TaskEnquadrarView()
        {
            // Framing needs either the work contour or telemetry extents that span an area, and it
            // also needs a registered map.
            if ((contornoTrabalho != null
                || (telemetriaMaxX > telemetriaMinX && telemetriaMaxY > telemetriaMinY))
                && identidadeMapa != null)
            {
                // Fraction of each span added as padding: 0.2 splits into 10 percent on each side.
                var zoom = 0.2;
                double x1;
                double x2;
                double y1;
                double y2;
                double deltaY;
                double deltaX;

                if (contornoTrabalho != null)
                {
                    // The contour is projected from its own first vertex, as the telemetry is, and
                    // then merged with the telemetry extents.
                    UtmZoneRelative p = new UtmZoneRelative(contornoTrabalho.Value[0]);

                    var polygon = contornoTrabalho.Value.ToUtm(p).ToMetrePolygon();

                    // The telemetry fields take part even when no section was painted; at 0 they
                    // still stretch the box to reach the origin.
                    x1 = Math.Min(
                        polygon.PolyLine2D.Points.Min(x => x.X),
                        telemetriaMinX);

                    x2 = Math.Max(
                        polygon.PolyLine2D.Points.Max(x => x.X),
                        telemetriaMaxX);

                    y1 = Math.Min(
                        polygon.PolyLine2D.Points.Min(y => y.Y),
                        telemetriaMinY);

                    y2 = Math.Max(
                        polygon.PolyLine2D.Points.Max(y => y.Y),
                        telemetriaMaxY);

                    deltaY = (y2 - y1) * zoom;
                    deltaX = (x2 - x1) * zoom;
                }
                else
                {
                    // Without a boundary, the entry test guarantees this box has a positive width
                    // and height.
                    x1 = telemetriaMinX;
                    x2 = telemetriaMaxX;
                    y1 = telemetriaMinY;
                    y2 = telemetriaMaxY;

                    deltaY = (y2 - y1) * zoom;
                    deltaX = (x2 - x1) * zoom;
                }

                // Example: x from 0 to 100 and y from -20 to 30 give deltaX 20 and deltaY 10, so
                // the view becomes x -10..110 and y -25..35.
                x1 += -deltaX / 2;
                x2 += (deltaX / 2);
                y1 += -deltaY / 2;
                y2 += (deltaY / 2);

                // Coordinates are in the metre frame of the shared projection origin and are
                // narrowed to float for the message.
                var ignore = await bus.Send(new LigarVistaAerea(identidadeMapa, (float)x1, (float)y1, (float)x2, (float)y2)).WithSync();

                if (identidadeMapaLayerImutavel != null)
                {
                    // The larger padding replaces the 1000 set when the layer was created; the 20
                    // and 10 from the example give 20.
                    ignore = await bus.Send(new AlterarDistanciaDeVizualizacaoLayerImutavel(
                                            identidadeMapaLayerImutavel,
                                            MathF.Max((float)deltaY, (float)deltaX)
                                            )).NoSync();
                }
            }
        }

        /// <summary>
        /// Any real change of either threshold, even back to an earlier value, enables the legend
        /// change.
        /// </summary>
        private void OnErroEntreLinhasDeChanged()
        {
            IsAlterarLegendaEnabled = true;
        }

        private void OnErroEntreLinhasAteChanged()
        {
            IsAlterarLegendaEnabled = true;
        }
    }
}
