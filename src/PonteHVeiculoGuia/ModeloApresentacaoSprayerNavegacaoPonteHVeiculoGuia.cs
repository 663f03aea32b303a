/*
 * Drives a navigation screen that pairs an H-bridge sprayer controller with a guide vehicle
 * controller. When run, it subscribes to the device monitor's working-device collection, so
 * sprayer devices added later get map legends and vehicle devices are hidden. It also runs or
 * stores the commands passed in as input, and finishing the run removes that subscription. Users
 * pick a .shp and a .dbf file through two commands that keep the open streams in shared fields;
 * once the names match, the boundary or line import commands parse them, hand the geometry to the
 * guide vehicle model, then dispose and clear both. Other commands send the theoretical dose over
 * the bus or push tank, calibration, alarm, dose and simulation screens, some after running
 * controller status commands.
 */
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Legends;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia
{
    /// <summary>
    /// Apresentação de navegação com informações sobre o <see cref="ModuloControlador"/> de pulverização
    /// em conjunto com <see cref="ModuloControlador"/> do veículo guia.
    /// </summary>
    public class ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia :
        PresentationModelBase<Collection<Tuple<TypeOfCommand, ICommand>>, Void>
    {
        /// <summary>
        /// Argumentos necessários para a criação do modelo de apresentação.
        /// </summary>
        /// <param name="bus">Barramento de mensagens.</param>
        /// <param name="messageDialog">Mensagem de aviso.</param>
        /// <param name="navigationController">Serviço utilizado para navegação da aplicação.</param>
        /// <param name="openFileDialog">Método utilizado para a caixa de diálogo de abrir um arquivo.</param>
        /// <param name="synchronizationContext">Contexto de sincronização.</param>
        /// <param name="modeloAplicacaoControladorPulverizacaoPonteH">Modelo de aplicação do controlador de pulverização.</param>
        /// <param name="modeloAplicacaoControladorVeiculoGuia">Modelo de aplicação do controlador do veículo.</param>
        /// <param name="monitorDispositivos">Monitor de dispositivos.</param>
        /// <param name="fabricaApresentacaoDoseTaxaFixa">Fábrica da apresentação de dose taxa fixa.</param>
        /// <param name="fabricaApresentacaoConfiguracaoTanque">Fábrica da apresentação de configuração do tanque.</param>
        /// <param name="fabricaApresentacaoListaDeAlarmes">Fábrica da apresentação de lista de alarmes.</param>
        /// <param name="fabricaApresentacaoTesteDeCalibracao">Fábrica da apresentação de teste de calibração.</param>
        /// <param name="fabricaApresentacaoSimularTrabalho">Fábrica da apresentação de simular trabalho.</param>
        public ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia(
            Bus bus,
            MessageDialog messageDialog,
            NavigationController navigationController,
            OpenFileDialog openFileDialog,
            SynchronizationContext synchronizationContext,
            ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
            ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia,
            MonitorDispositivos monitorDispositivos,
            Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>>
                fabricaApresentacaoDoseTaxaFixa,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>>
                fabricaApresentacaoConfiguracaoTanque,
            Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>>
                fabricaApresentacaoListaDeAlarmes,
            Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao,
            Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho)
        {
            Bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;
            this.openFileDialog = openFileDialog;
            SynchronizationContext = synchronizationContext;
            ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
            // Every command built here wraps a method of this class in a SynchronizedCommand with
            // the same WaitUntilFinish behaviour. ComandoAlterarStatus, ComandoAlterarCorteSecao
            // and ComandoAlteraStatusSecao are not built here; they come from the run input in
            // OnRunStarting and stay null until then.
            ComandoCarregarShp = new SynchronizedCommand(FuncaoCarregarShp, SynchronizationBehavior.WaitUntilFinish);
            ComandoCarregarDbf = new SynchronizedCommand(FuncaoCarregarDbf, SynchronizationBehavior.WaitUntilFinish);
            ComandoCarregarBordaduraImportada =
                new SynchronizedCommand(FuncaoCarregarBordaduraImportada, SynchronizationBehavior.WaitUntilFinish);
            ComandoCarregarLinhasImportadas =
                new SynchronizedCommand(FuncaoCarregarLinhasImportadas, SynchronizationBehavior.WaitUntilFinish);
            ComandoListaAlarmes = new SynchronizedCommand(FuncaoListaAlarmes, SynchronizationBehavior.WaitUntilFinish);
            ComandoConfiguracaoTanque = new SynchronizedCommand(FuncaoConfiguracaoTanque, SynchronizationBehavior.WaitUntilFinish);
            ComandoTesteCalibrar = new SynchronizedCommand(FuncaoTesteCalibracao, SynchronizationBehavior.WaitUntilFinish);
            ComandoSimularTrabalho = new SynchronizedCommand(FuncaoSimularTrabalho, SynchronizationBehavior.WaitUntilFinish);
            ComandoDoseTaxaFixa = new SynchronizedCommand(FuncaoDoseTaxaFixa, SynchronizationBehavior.WaitUntilFinish);
            // ComandoSair pops this presentation off the navigation stack through the constructor
            // parameter, which is the same instance stored in the navigationController field.
            ComandoSair = new SynchronizedCommand(() => navigationController.PopAsync(this), SynchronizationBehavior.WaitUntilFinish);
            // ComandoAlterarComando runs TaskAlterarComando, which sends LitrosMinutos to the
            // sprayer controller as the theoretical dose.
            ComandoAlterarComando = new SynchronizedCommand(TaskAlterarComando, SynchronizationBehavior.WaitUntilFinish);
            MonitorDispositivos = monitorDispositivos;
            this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
            this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
            this.fabricaApresentacaoTesteDeCalibracao = fabricaApresentacaoTesteDeCalibracao;
            this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;
            this.fabricaApresentacaoSimularTrabalho = fabricaApresentacaoSimularTrabalho;
            // These two identities replace the empty array from the field initializer: index 0 is
            // the spraying application and index 1 the vehicle, both numbered 1. The navigation
            // methods find the spraying entry by searching on application type, not by index.
            identidadesTiposControlador = new IdentidadeTipoControlador[2];
            identidadesTiposControlador[0] =
                new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Pulverizacao, 1);
            identidadesTiposControlador[1] = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Veiculo, 1);
        }

        /// <summary>
        /// Message bus that TaskAlterarComando uses to send ComandoSetDoseTeorica and await the
        /// controller's AvisosControlador reply.
        /// </summary>
        public Bus Bus { get; }

        /// <summary>
        /// Botão do menu.
        /// </summary>
        public bool MenuEnabled
        {
            // Starts as true from its field initializer. Like every setter in this class, it
            // raises PropertyChanged only when the value actually changes.
            get => menuEnabled;
            set
            {
                if (menuEnabled == value) return;
                menuEnabled = value;
                OnPropertyChanged(nameof(MenuEnabled));
            }
        }

        /// <summary>
        /// Valor da dose teórica aplicada.
        /// </summary>
        public float LitrosMinutos
        {
            // Read by TaskAlterarComando as the dose it sends. Setting this property alone sends
            // nothing to the controller; ComandoAlterarComando must run.
            get => litrosMinutos;
            set
            {
                if (litrosMinutos == value) return;
                litrosMinutos = value;
                OnPropertyChanged(nameof(LitrosMinutos));
            }
        }

        /// <summary>
        /// Contexto de sincronização.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; }

        /// <summary>
        /// Modelo de aplicação do controlador de pulverização.
        /// </summary>
        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }

        /// <summary>
        /// Modelo de aplicação do controlador do veículo guia.
        /// </summary>
        public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }

        /// <summary>
        /// Monitor de dispositivos.
        /// </summary>
        public MonitorDispositivos MonitorDispositivos { get; }

        /// <summary>
        /// Status do controlador em modo import pulverização ou guia.
        /// </summary>
        public bool StatusPulvGuia
        {
            get => statusPulvGuia;
            private set
            {
                if (statusPulvGuia == value) return;
                statusPulvGuia = value;
                OnPropertyChanged(nameof(StatusPulvGuia));
            }
        }

        /// <summary>
        /// Nome do shp file.
        /// </summary>
        public string NomeShpFile
        {
            get => nomeShpFile;
            set
            {
                // The comparison is ordinal, so a name that differs only in letter case still
                // counts as a change and is announced again.
                if (string.Equals(nomeShpFile, value, StringComparison.Ordinal)) return;
                nomeShpFile = value;
                OnPropertyChanged(nameof(NomeShpFile));
            }
        }

        /// <summary>
        /// Nome do dbf file.
        /// </summary>
        public string NomeDbfFile
        {
            get => nomeDbfFile;
            set
            {
                if (string.Equals(nomeDbfFile, value, StringComparison.Ordinal)) return;
                nomeDbfFile = value;
                OnPropertyChanged(nameof(NomeDbfFile));
            }
        }

        /// <summary>
        /// Se pode carregar o shape importado.
        /// </summary>
        public bool CarregarShapeImportadoBoolean
        {
            // Set to true only by CheckIfFileCanBeLoaded. It is set back to false at the start of
            // each file pick and after a successful boundary or line import.
            get => carregarShapeImportadoBoolean;
            set
            {
                if (carregarShapeImportadoBoolean == value) return;
                carregarShapeImportadoBoolean = value;
                OnPropertyChanged(nameof(CarregarShapeImportadoBoolean));
            }
        }

        /// <summary>
        /// Comando para carregar o Shp.
        /// </summary>
        public ICommand ComandoCarregarShp
        {
            get => comandoCarregarShp;
            set
            {
                // The static Equals checks references and nulls before calling the instance
                // Equals, so assigning the same command instance raises no notification.
                if (Equals(comandoCarregarShp, value)) return;
                comandoCarregarShp = value;
                OnPropertyChanged(nameof(ComandoCarregarShp));
            }
        }

        /// <summary>
        /// Comando para carregar o Dbf.
        /// </summary>
        public ICommand ComandoCarregarDbf
        {
            get => comandoCarregarDbf;
            set
            {
                if (Equals(comandoCarregarDbf, value)) return;
                comandoCarregarDbf = value;
                OnPropertyChanged(nameof(ComandoCarregarDbf));
            }
        }

        /// <summary>
        /// Comando para a navegação para a apresentação de dose taxa fixa.
        /// </summary>
        public ICommand ComandoDoseTaxaFixa
        {
            get => comandoDoseTaxaFixa;
            set
            {
                if (Equals(comandoDoseTaxaFixa, value)) return;
                comandoDoseTaxaFixa = value;
                OnPropertyChanged(nameof(ComandoDoseTaxaFixa));
            }
        }

        /// <summary>
        /// Comando para carregar a bordadura importada.
        /// </summary>
        public ICommand ComandoCarregarBordaduraImportada
        {
            get => comandoCarregarBordaduraImportada;
            set
            {
                if (Equals(comandoCarregarBordaduraImportada, value)) return;
                comandoCarregarBordaduraImportada = value;
                OnPropertyChanged(nameof(ComandoCarregarBordaduraImportada));
            }
        }

        /// <summary>
        /// Comando para carregar linhas importadas.
        /// </summary>
        public ICommand ComandoCarregarLinhasImportadas
        {
            get => comandoCarregarLinhasImportadas;
            set
            {
                if (Equals(comandoCarregarLinhasImportadas, value)) return;
                comandoCarregarLinhasImportadas = value;
                OnPropertyChanged(nameof(ComandoCarregarLinhasImportadas));
            }
        }

        /// <summary>
        /// Comando para a navegação para a apresentação lista de alarmes.
        /// </summary>
        public ICommand ComandoListaAlarmes { get; }

        /// <summary>
        /// Comando para a navegação para a apresentação de configuração do tanque.
        /// </summary>
        public ICommand ComandoConfiguracaoTanque { get; }

        /// <summary>
        /// Comando para a navegação para a apresentação de teste de calibração.
        /// </summary>
        public ICommand ComandoTesteCalibrar { get; }

        /// <summary>
        /// Comando para dar o start no aplicativo de pulverização.
        /// </summary>
        public ICommand ComandoAlterarComando { get; }

        /// <summary>
        /// Comando alterar tele de status <see cref="Solribex.Maquina.Controladores.Dados.Controladores.StatusControlador"/>.
        /// </summary>
        public ICommand ComandoAlterarStatus
        {
            // Filled in by OnRunStarting from the input's AlterarStatus entry; if the input has no
            // such entry it stays null.
            get => comandoAlterarStatus;
            set
            {
                if (Equals(comandoAlterarStatus, value)) return;
                comandoAlterarStatus = value;
                OnPropertyChanged(nameof(ComandoAlterarStatus));
            }
        }

        /// <summary>
        /// Comando alterar corte por seção
        /// </summary>
        public ICommand ComandoAlterarCorteSecao
        {
            // Like ComandoAlterarStatus, this and ComandoAlteraStatusSecao are supplied through
            // the run input rather than built in the constructor.
            get => comandoAlterarCorteSecao;
            set
            {
                if (Equals(comandoAlterarCorteSecao, value)) return;
                comandoAlterarCorteSecao = value;
                OnPropertyChanged(nameof(ComandoAlterarCorteSecao));
            }
        }

        /// <summary>
        /// Comando alterar status seção.
        /// </summary>
        public ICommand ComandoAlteraStatusSecao
        {
            get => comandoAlteraStatusSecao;
            set
            {
                if (Equals(comandoAlteraStatusSecao, value)) return;
                comandoAlteraStatusSecao = value;
                OnPropertyChanged(nameof(ComandoAlteraStatusSecao));
            }
        }

        /// <summary>
        /// Comando para realizar teste simular trabalho.
        /// </summary>
        public ICommand ComandoSimularTrabalho
        {
            get => comandoSimularTrabalho;
            set
            {
                if (Equals(comandoSimularTrabalho, value)) return;
                comandoSimularTrabalho = value;
                OnPropertyChanged(nameof(ComandoSimularTrabalho));
            }
        }

        /// <summary>
        /// Valida se o botão de ligar/desligar o sprayer está ativo ou não.
        /// </summary>
        public bool StatusControladores =>
            ModeloAplicacaoControladorVeiculoGuia.Controlador is { StatusControlador.Status: true } &&
            ModeloAplicacaoControladorPulverizacaoPonteH.Controlador is { StatusControlador.Status: true };

        /// <summary>
        /// Valida se o botão de ligar corte por seção está ativo ou não.
        /// </summary>
        public bool StatusCorteSecao =>
            ModeloAplicacaoControladorVeiculoGuia.Controlador is { StatusControlador.CorteSecao: true } &&
            ModeloAplicacaoControladorPulverizacaoPonteH.Controlador is { StatusControlador.CorteSecao: true };

        /// <summary>
        /// Verifica se é possível terminar a curva.
        /// </summary>
        public bool CheckIfTerminarCurva => CheckTerminarCurva();

        /// <summary>
        /// Informação da shapefile do polígono.
        /// </summary>
        public InformacaoShapePoligono InformacaoShapePoligono
        {
            get => informacaoShapePoligono;
            private set
            {
                if (Equals(informacaoShapePoligono, value)) return;
                informacaoShapePoligono = value;
                OnPropertyChanged(nameof(InformacaoShapePoligono));
            }
        }

        /// <summary>
        /// Built in the constructor to pop this presentation. The setter lets a binding replace it
        /// and raises PropertyChanged when the instance differs.
        /// </summary>
        public ICommand ComandoSair
        {
            get => comandoSair;
            set
            {
                if (Equals(comandoSair, value)) return;
                comandoSair = value;
                OnPropertyChanged(nameof(ComandoSair));
            }
        }

        /// <summary>
        /// Coleta lista de telemetrias e apontamentos possíveis pelo usuário e os comando para alterar
        /// o estado do controlador.
        /// </summary>
        /// <param name="input">Coleção de comandos.</param>
        protected override Task OnRunStarting(Collection<Tuple<TypeOfCommand, ICommand>> input)
        {
            // Only Add and Replace changes that happen after this line reach the handler. Devices
            // already in the collection when the run starts are not restyled by this class.
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao
                .CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
            // Each tuple is dispatched by its TypeOfCommand. Inicializar is executed at once with
            // a null parameter, the three Alterar kinds are stored in properties for binding, and
            // any other kind is ignored. If a kind repeats, every Inicializar entry runs, while
            // for the stored kinds the last entry wins.
            foreach (Tuple<TypeOfCommand, ICommand> typeOfCommandICommand in input)
            {
                switch (typeOfCommandICommand.Item1)
                {
                    case TypeOfCommand.Inicializar:
                        typeOfCommandICommand.Item2.Execute(null);
                        break;
                    case TypeOfCommand.AlterarStatus:
                        ComandoAlterarStatus = typeOfCommandICommand.Item2;
                        break;
                    case TypeOfCommand.AlterarCorteSecao:
                        ComandoAlterarCorteSecao = typeOfCommandICommand.Item2;
                        break;
                    case TypeOfCommand.AlterarStatusSecao:
                        ComandoAlteraStatusSecao = typeOfCommandICommand.Item2;
                        break;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Retira evento da apresentação da troca de coleção.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            // Removing the handler pairs with the subscription in OnRunStarting. Without it, the
            // monitor's event would still reference this presentation and keep restyling devices
            // after the screen closes.
            base.OnRunFinishing();
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao
                .CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fixed red legend shared by every sprayer device's alarm collection; the
        /// collection-change handler assigns it.
        /// </summary>
        private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaApontamentoAlarme =
            new LegendaFixa(Colors.Red, new Paint(1.0F, Colors.Red, true));

        /// <summary>
        /// Legend built from four named colours (red, yellow, green, blue), given to the summarised
        /// alarm collection of each sprayer device.
        /// </summary>
        private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaApontamentoAlarmeResumida =
            new LegendaCustomColorStrategy(
                new Solribex.Mathematics.Model.Drawing.Color[]
                    { Colors.Red, Colors.Yellow, Colors.Green, Colors.Blue }, 0, 3);

        /// <summary>
        /// Ascending two-colour legend for continuous telemetry. The handler pairs it with the dose
        /// error percentage sensor on sprayer devices.
        /// </summary>
        private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaContinua =
            new LegendaAscendingCustomStrategySprayer(new Solribex.Mathematics.Model.Drawing.Color(150, 0, 255, 0),
                new Solribex.Mathematics.Model.Drawing.Color(150, 255, 0, 0), 0, 10, 0, 4);

        /// <summary>
        /// Each Funcao navigation method calls Create on its own factory right before PushAsync, so
        /// each navigation gets a new presenter instance.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador,
            float>, Void>> fabricaApresentacaoConfiguracaoTanque;

        private readonly Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>>
            fabricaApresentacaoDoseTaxaFixa;

        private readonly Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>>
            fabricaApresentacaoListaDeAlarmes;

        private readonly Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>>
            fabricaApresentacaoTesteDeCalibracao;

        private readonly Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>>
            fabricaApresentacaoSimularTrabalho;

        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        private readonly OpenFileDialog openFileDialog;
        private IdentidadeTipoControlador[] identidadesTiposControlador = Array.Empty<IdentidadeTipoControlador>();

        /// <summary>
        /// Name and open stream of the last picked .shp file. This class owns the stream: it
        /// disposes it when a new pick replaces it and after each import attempt that passes the
        /// name check. It is null until a pick returns a file.
        /// </summary>
        private Tuple<string, Stream>? shpFile;
        /// <summary>
        /// The .dbf selection follows the same ownership rules, and an import needs both fields
        /// set.
        /// </summary>
        private Tuple<string, Stream>? dbfFile;

        private bool menuEnabled = true;
        private float litrosMinutos;
        private bool statusPulvGuia;
        private string nomeShpFile = string.Empty;
        private string nomeDbfFile = string.Empty;
        private bool carregarShapeImportadoBoolean;
        private ICommand comandoCarregarShp;
        private ICommand comandoCarregarDbf;
        private ICommand comandoDoseTaxaFixa;
        private ICommand comandoCarregarBordaduraImportada;
        private ICommand comandoCarregarLinhasImportadas;
        private ICommand comandoAlterarStatus;
        private ICommand comandoAlterarCorteSecao;
        private ICommand comandoAlteraStatusSecao;
        private ICommand comandoSimularTrabalho;
        private InformacaoShapePoligono informacaoShapePoligono;
        private ICommand comandoSair;

        /// <summary>
        /// Task de alterar comando.
        /// </summary>
        private async Task TaskAlterarComando()
        {
            // Without a sprayer controller there is no identity to address, so nothing is sent and
            // no message is shown.
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador is null) return;
            // The command carries the controller's device identity, the controller identity and
            // LitrosMinutos. The awaited AvisosControlador reply says whether the controller
            // accepted it.
            AvisosControlador aviso = await Bus.Send(new ComandoSetDoseTeorica(
                ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade.IdentidadeDispositivo,
                ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade,
                LitrosMinutos));
            // Any reply other than Sucesso is appended to the localized error text. String
            // concatenation turns the enum into its member name.
            if (aviso != AvisosControlador.Sucesso)
            {
                await messageDialog.ShowAsync(
                    PulvAplicativo.NavegacaoErroAoEnviarComando +
                    aviso,
                    null,
                    EventLevel.Error);
            }
        }

        private bool CheckTerminarCurva()
        {
            if (ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador is null) return false;
            Position2D pos = ModeloAplicacaoControladorVeiculoGuia.Controlador.StatusControlador.Posicao;
            // Worked case for the strict comparison below: a converted point at (6, 8) metres lies
            // exactly 10 m from zero and gives false, while (6, 9) lies about 10.8 m away and
            // gives true.
            UtmZoneRelative posUtm = new UtmZoneRelative(pos);
            var pontoA =
                posUtm.ConvertGeoToUtm(ModeloAplicacaoControladorVeiculoGuia
                    .PontoA);
            // Point A is converted into a UTM zone built from the current vehicle position, and
            // its distance from that zone's origin is compared with 10 metres. The result is false
            // whenever the guide controller or its status is missing.
            return pontoA.ToMetrePoint().Distance(Point2D.Zero) > 10;
        }

        private void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(object? sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset changes carry no NewItems and stop here. A Move does reach the
            // switch, but its case does nothing.
            if (e.NewItems is null || e.NewItems.Count == 0)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    // foreach casts every new item to DispositivoTrabalhandoPorAplicacao, so an
                    // item of any other type throws InvalidCastException.
                    foreach (DispositivoTrabalhandoPorAplicacao dispositivo in e.NewItems)
                    {
                        // Vehicle devices are hidden and sprayer devices are shown. Devices of any
                        // other application type are left unchanged.
                        if (dispositivo.Identidade.IdentidadeTipoAplicacao ==
                            IdentidadeTipoAplicacao.Veiculo)
                        {
                            dispositivo.Visivel = false;
                        }
                        else if (dispositivo.Identidade.IdentidadeTipoAplicacao ==
                                 IdentidadeTipoAplicacao.Pulverizacao)
                        {
                            // Every sprayer device shares the same three legend instances from the
                            // readonly fields. Both alarm collections get a legend but start
                            // hidden, and continuous telemetry is switched to the dose error
                            // percentage sensor with section legends on.
                            dispositivo.Visivel = true;
                            dispositivo.ColecaoApontamentoAlarme.Legenda = legendaTelemetriaApontamentoAlarme;
                            dispositivo.ColecaoApontamentoAlarme.Visivel = false;
                            dispositivo.ColecaoApontamentoAlarmeResumido.Legenda =
                                legendaTelemetriaApontamentoAlarmeResumida;
                            dispositivo.ColecaoApontamentoAlarmeResumido.Visivel = false;
                            dispositivo.ColecaoTelemetriaContinua.LegendaSecao = true;
                            dispositivo.ColecaoTelemetriaContinua.IdentidadeSensor =
                                FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem;
                            dispositivo.ColecaoTelemetriaContinua.Legenda = legendaTelemetriaContinua;
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        /// <summary>
        /// Comando onClick para carregar o arquivo shp.
        /// </summary>
        private async Task FuncaoCarregarShp()
        {
            // The flag is cleared first, so the import commands stay off until the current pair
            // passes the name check again.
            CarregarShapeImportadoBoolean = false;
            // On Android the filter becomes *, so the picker offers every file. A wrong extension
            // is then caught by the name check rather than by the picker.
            string filter = "shp";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
            {
                filter = "*";
            }

            // Only a single file is requested. An empty result leaves the previous selection and
            // its displayed name untouched.
            Dictionary<string, Stream> file = await openFileDialog.OpenAsync(false, new[] { filter });

            foreach (KeyValuePair<string, Stream> keyValuePair in file)
            {
                // The old stream is disposed only when a new file actually arrives. The loop then
                // keeps the first entry and breaks, ignoring any others.
                shpFile?.Item2.Dispose();
                shpFile = new Tuple<string, Stream>(keyValuePair.Key, keyValuePair.Value);
                break;
            }

            if (shpFile is not null)
            {
                NomeShpFile = shpFile.Item1;
            }

            // The check runs only when both files are present, so picking the .shp first just
            // records it and waits for the .dbf. If a pick is cancelled while both files are still
            // held, the check runs again and restores the flag cleared above.
            if (shpFile is not null && dbfFile is not null)
            {
                CheckIfFileCanBeLoaded();
            }
        }

        /// <summary>
        /// Comando onClick para carregar o arquivo dbf.
        /// </summary>
        private async Task FuncaoCarregarDbf()
        {
            // Mirrors FuncaoCarregarShp using the dbf field, name and filter. The two picks can
            // happen in either order, and each one re-runs the pair check.
            CarregarShapeImportadoBoolean = false;
            string filter = "dbf";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
            {
                filter = "*";
            }

            Dictionary<string, Stream> file = await openFileDialog.OpenAsync(false, new[] { filter });

            foreach (KeyValuePair<string, Stream> keyValuePair in file)
            {
                dbfFile?.Item2.Dispose();
                dbfFile = new Tuple<string, Stream>(keyValuePair.Key, keyValuePair.Value);
                break;
            }

            if (dbfFile is not null)
            {
                NomeDbfFile = dbfFile.Item1;
            }

            if (shpFile is not null && dbfFile is not null)
            {
                CheckIfFileCanBeLoaded();
            }
        }

        /// <summary>
        /// Método responsável por verificar se é possível carregar a bordadura ou linha importada.
        /// Verifica nome e extensão.
        /// </summary>
        private void CheckIfFileCanBeLoaded()
        {
            // Worked cases: "talhao.shp" with "talhao.dbf" passes. "talhao.SHP" fails because the
            // comparison is case-sensitive. "a.b.shp" splits into a, b and shp, so part 1 is "b"
            // and fails. A name without a dot has one part and fails.
            if (shpFile is null || dbfFile is null) return;
            string[] shp = shpFile.Item1.Split('.');
            string[] dbf = dbfFile.Item1.Split('.');
            if (shp.Length < 2 || dbf.Length < 2 ||
                shp[0] != dbf[0] || shp[1] != "shp" || dbf[1] != "dbf")
            {
                return;
            }

            // Reached only when the base names are equal and the second parts are exactly "shp"
            // and "dbf". A failing pair just leaves the flag false, with no message.
            CarregarShapeImportadoBoolean = true;
        }

        /// <summary>
        /// Comando onClick para carregar a bordadura importada.
        /// </summary>
        private void FuncaoCarregarBordaduraImportada()
        {
            // The same name test as CheckIfFileCanBeLoaded is repeated here, so the import cannot
            // run on a mismatched pair even if the command fires. In that case both files are kept
            // and nothing is cleared.
            if (shpFile is null || dbfFile is null) return;
            string[] shp = shpFile.Item1.Split('.');
            string[] dbf = dbfFile.Item1.Split('.');
            if (shp.Length < 2 || dbf.Length < 2 ||
                shp[0] != dbf[0] || shp[1] != "shp" || dbf[1] != "dbf")
            {
                return;
            }

            // The parser reads from both open streams. Only PolygonShape entries are kept, and a
            // boundary import needs exactly one of them.
            ShapeMap shapeMap = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);
            List<PolygonShape> shapes = shapeMap.Shapes.OfType<PolygonShape>().ToList();
            // Example: one polygon shape with two entries in Polygons yields two GeoPolygon2D, but
            // only the first is sent to ComandoImportarBordadura. Zero or two polygon shapes show
            // the not-a-polygon error instead.
            if (shapes.Count == 1)
            {
                // Each point becomes a Position2D built from two ArcDegree values, with the
                // point's Y passed first and X second.
                GeoPolygon2D[] geoPolygon2D = shapes.SelectMany(p => p.Polygons.Select(x => new GeoPolygon2D(x.PolyLine2D
                    .Points
                    .Select(point =>
                        new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X))).ToArray()))).ToArray();
                ModeloAplicacaoControladorVeiculoGuia.ComandoImportarBordadura.Execute(geoPolygon2D[0]);
                CarregarShapeImportadoBoolean = false;
            }
            else
            {
                messageDialog.ShowAsync(PulvAplicativo.ArquivoSelecionadoNaoEhPoligono,
                    PulvAplicativo.Erro, EventLevel.Error);
            }

            // Both selections are closed and cleared whether the import succeeded or failed, so the
            // user must pick the .shp and .dbf again before another import.
            shpFile.Item2.Dispose();
            dbfFile.Item2.Dispose();
            shpFile = null;
            dbfFile = null;
            NomeShpFile = string.Empty;
            NomeDbfFile = string.Empty;
        }

        /// <summary>
        /// Comando onClick para carregar as linhas importadas.
        /// </summary>
        private void FuncaoCarregarLinhasImportadas()
        {
            // Same name guard as the boundary import. A failing pair returns early and keeps both
            // files.
            if (shpFile is null || dbfFile is null) return;
            string[] shp = shpFile.Item1.Split('.');
            string[] dbf = dbfFile.Item1.Split('.');
            if (shp.Length < 2 || dbf.Length < 2 ||
                shp[0] != dbf[0] || shp[1] != "shp" || dbf[1] != "dbf")
            {
                return;
            }

            // Only PolyLineShape entries are kept, but any number of them is accepted.
            ShapeMap shapeMap = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);
            List<PolyLineShape> shapes = shapeMap.Shapes.OfType<PolyLineShape>().ToList();
            // All parts are flattened into one array. Example: two shapes with 3 and 1 entries in
            // PolyLines give four GeoPolyLine2D, all sent together to ComandoImportarLinhas.
            if (shapes.Count > 0)
            {
                GeoPolyLine2D[] geoPolyLine2D = shapes.SelectMany(x => x.PolyLines.Select(y => new GeoPolyLine2D(y
                    .Points
                    .Select(point =>
                        new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X))).ToArray()))).ToArray();
                ModeloAplicacaoControladorVeiculoGuia.ComandoImportarLinhas.Execute(geoPolyLine2D);
                CarregarShapeImportadoBoolean = false;
            }
            else
            {
                messageDialog.ShowAsync(PulvAplicativo.ArquivoSelecionadoNaoSaoLinhas,
                    PulvAplicativo.Erro, EventLevel.Error);
            }

            // As with the boundary, both selections are closed and they and the shown names cleared
            // after every attempt.
            shpFile.Item2.Dispose();
            dbfFile.Item2.Dispose();
            shpFile = null;
            dbfFile = null;
            NomeShpFile = string.Empty;
            NomeDbfFile = string.Empty;
        }

        /// <summary>
        /// Comando de navegação para a apresentação da lista de alarme.
        /// </summary>
        private async Task FuncaoListaAlarmes()
        {
            // This uses the guide vehicle's selected job without checking it for null.
            await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create(),
                ModeloAplicacaoControladorVeiculoGuia.TrabalhoSelecionado.Identidade);
        }

        /// <summary>
        /// Comando de navegação para a apresentação de configuração do tanque.
        /// </summary>
        private async Task FuncaoConfiguracaoTanque()
        {
            // The sprayer's status command runs only when the controller reports Status true. A
            // missing controller or status counts as false through the null-conditional chain and
            // ?? false.
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status ?? false)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
            }

            // First() picks the spraying identity from the constructor array. When
            // QuantidadedeAbastecimento has no value, GetValueOrDefault passes 0.
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoTanque.Create(),
                new Tuple<IdentidadeTipoControlador, float>(
                    identidadesTiposControlador.Where(x =>
                        x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Pulverizacao).First(),
                    ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.QuantidadedeAbastecimento.GetValueOrDefault()));
        }

        /// <summary>
        /// Comando de navegação para a apresentação do teste de calibração.
        /// </summary>
        private async Task FuncaoTesteCalibracao()
        {
            // Same status check as the tank screen, done before pushing the calibration screen.
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status ?? false)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
            }

            // FirstOrDefault with a fallback passes a default-constructed
            // IdentidadeTipoControlador, not null, when no entry matches the spraying type.
            await navigationController.PushAsync(fabricaApresentacaoTesteDeCalibracao.Create(),
                identidadesTiposControlador.FirstOrDefault(x =>
                    x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao,
                    new IdentidadeTipoControlador()));
        }

        /// <summary>
        /// Comando onClick para navegar para apresentação dose taxa fixa.
        /// </summary>
        private async Task FuncaoDoseTaxaFixa()
        {
            // The dose screen takes an array, here holding a single spraying identity chosen with
            // the same fallback as the calibration screen.
            await navigationController.PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(),
                new[]
                {
                    identidadesTiposControlador.FirstOrDefault(x =>
                        x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao,
                        new IdentidadeTipoControlador())
                });
        }

        /// <summary>
        /// Comando onPress para navegar para a apresentação simular velocidade.
        /// </summary>
        private async Task FuncaoSimularTrabalho()
        {
            // Both controllers must report Status true; then both status commands run, sprayer
            // first. If only one is on, neither command runs.
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador is { StatusControlador.Status: true } &&
                ModeloAplicacaoControladorVeiculoGuia.Controlador is { StatusControlador.Status: true })
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
                ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
            }

            // The simulation screen opens in every case, after the status commands when they ran.
            await navigationController.PushAsync(fabricaApresentacaoSimularTrabalho.Create(),
                identidadesTiposControlador.FirstOrDefault(x =>
                    x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao,
                    new IdentidadeTipoControlador()));
        }
    }
}
