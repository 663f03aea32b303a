/*
 * Drives a navigation screen that runs a spraying controller and a guided-vehicle controller side
 * by side. When the screen starts, it reads the device session over the bus, fetches or creates
 * the spraying controller record, then fetches or creates the vehicle controller record and makes
 * its section widths follow the sprayer's, so those two lookups must run in that order. Commands
 * built in the constructor or passed in as input switch both controllers, send the telemetry time,
 * open sub-screens, and import a boundary or guide lines from a matching .shp/.dbf pair whose open
 * streams are held between picks. Device-list changes and electronics power-off events are handled
 * while the screen runs, and both handlers are removed when it finishes.
 */
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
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
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Legends;

#pragma warning disable CA1822 // Mark members as static

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.PonteHVeiculoGuia3D
{
    /// <summary>
    /// The input is a list of command kinds paired with commands supplied by the caller.
    /// OnRunStarting copies five known kinds into properties the view binds to. The screen produces
    /// no result.
    /// </summary>
    public class ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D : PresentationModelBase<Collection<Tuple<TypeOfCommand, ICommand>>, Void>
    {
        #region Properties
        public Bus Bus { get; }
        /// <summary>
        /// Every settable property here uses the same guard: the setter returns early when the
        /// value is unchanged, so PropertyChanged is raised only on a real change. For example,
        /// setting LitrosMinutos to 2.5 twice in a row raises one notification.
        /// </summary>
        public float LitrosMinutos
        {
            get => litrosMinutos;
            set
            {
                if (litrosMinutos == value) return;
                litrosMinutos = value;
                OnPropertyChanged(nameof(LitrosMinutos));
            }
        }

        /// <summary>
        /// TimeDose is the value sent as the telemetry time by TaskAlterarComando and
        /// TaskAlterarTime. Changing it sends nothing until one of those commands runs.
        /// </summary>
        public float TimeDose
        {
            get => timeDose;
            set
            {
                if (timeDose == value) return;
                timeDose = value;
                OnPropertyChanged(nameof(TimeDose));
            }
        }

        /// <summary>
        /// Collection-change handling is posted to this context, so device entries are edited there
        /// rather than on the thread that raised the event.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; }
        /// <summary>
        /// Controller models shared with the view. Their Controlador is treated as possibly null,
        /// which is why the status checks below read it with ?.
        /// </summary>
        public ModeloAplicacaoControladorPulverizacaoPonteH ModeloAplicacaoControladorPulverizacaoPonteH { get; }
        public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }
        public MonitorDispositivos MonitorDispositivos { get; }
        public ServicoStatusEletronica ServicoStatusEletronica { get; }

        /// <summary>
        /// Holds the name of the picked geometry file for display. FuncaoCarregarShp sets it, and
        /// either import resets it to empty. Because the comparison is ordinal, a change of letter
        /// case alone still notifies.
        /// </summary>
        public string NomeShpFile
        {
            get => nomeShpFile;
            set
            {
                if (string.Equals(nomeShpFile, value, StringComparison.Ordinal)) return;
                nomeShpFile = value;
                OnPropertyChanged(nameof(NomeShpFile));
            }
        }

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
        /// This flag becomes true only in CheckIfFileCanBeLoaded. It is set to false at the start
        /// of each pick and after a successful import; an import that ends in the error dialog
        /// leaves it as it was.
        /// </summary>
        public bool CarregarShapeImportadoBoolean
        {
            get => carregarShapeImportadoBoolean;
            set
            {
                if (carregarShapeImportadoBoolean == value) return;
                carregarShapeImportadoBoolean = value;
                OnPropertyChanged(nameof(CarregarShapeImportadoBoolean));
            }
        }

        /// <summary>
        /// The read-only commands are created once in the constructor. The ones with setters can be
        /// replaced, and a replacement raises PropertyChanged so a bound view sees the new
        /// instance.
        /// </summary>
        public ICommand ComandoCarregarShp
        {
            get => comandoCarregarShp;
            set
            {
                if (Equals(comandoCarregarShp, value)) return;
                comandoCarregarShp = value;
                OnPropertyChanged(nameof(ComandoCarregarShp));
            }
        }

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

        public ICommand ComandoListaAlarmes { get; }
        public ICommand ComandoAlterarStatusComDose
        {
            get => comandoAlterarStatusComDose;
            set
            {
                if (Equals(comandoAlterarStatusComDose, value)) return;
                comandoAlterarStatusComDose = value;
                OnPropertyChanged(nameof(ComandoAlterarStatusComDose));
            }
        }

        public ICommand ComandoConfiguracaoTanque { get; }
        public ICommand ComandoTesteCalibrar { get; }
        public ICommand ComandoAlterarComando { get; }
        public ICommand ComandoAlterarTime { get; }

        /// <summary>
        /// The setter is private because only OnRunStarting assigns this command, from the input
        /// entry of kind Inicializar. Without such an entry it stays null.
        /// </summary>
        public ICommand ComandoInicializar
        {
            get => comandoInicializar;
            private set
            {
                if (Equals(comandoInicializar, value)) return;
                comandoInicializar = value;
                OnPropertyChanged(nameof(ComandoInicializar));
            }
        }

        /// <summary>
        /// Assigned from the caller's input in OnRunStarting and left null when the input has no
        /// matching entry. The three section commands below work the same way.
        /// </summary>
        public ICommand ComandoAlterarStatus
        {
            get => comandoAlterarStatus;
            set
            {
                if (Equals(comandoAlterarStatus, value)) return;
                comandoAlterarStatus = value;
                OnPropertyChanged(nameof(ComandoAlterarStatus));
            }
        }

        public ICommand ComandoAlterarCorteSecao
        {
            get => comandoAlterarCorteSecao;
            set
            {
                if (Equals(comandoAlterarCorteSecao, value)) return;
                comandoAlterarCorteSecao = value;
                OnPropertyChanged(nameof(ComandoAlterarCorteSecao));
            }
        }

        public ICommand ComandoAlterarCorteSecaoSecao
        {
            get => comandoAlterarCorteSecaoSecao;
            set
            {
                if (Equals(comandoAlterarCorteSecaoSecao, value)) return;
                comandoAlterarCorteSecaoSecao = value;
                OnPropertyChanged(nameof(ComandoAlterarCorteSecaoSecao));
            }
        }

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
        /// The panel flags start true through their field initialisers, and IsPanel1Expanded starts
        /// false. Nothing in this class changes them afterwards, so only outside code does.
        /// </summary>
        public bool ShowPanel1
        {
            get => showPanel1;
            set
            {
                if (showPanel1 == value) return;
                showPanel1 = value;
                OnPropertyChanged(nameof(ShowPanel1));
            }
        }

        public bool ShowPanel2
        {
            get => showPanel2;
            set
            {
                if (showPanel2 == value) return;
                showPanel2 = value;
                OnPropertyChanged(nameof(ShowPanel2));
            }
        }

        public bool IsPanel1Expanded
        {
            get => isPanel1Expanded;
            set
            {
                if (isPanel1Expanded == value) return;
                isPanel1Expanded = value;
                OnPropertyChanged(nameof(IsPanel1Expanded));
            }
        }
        #endregion

        #region Construtores Sobrecarregados
        /// <summary>
        /// Stores the collaborators, wraps each internal operation in a SynchronizedCommand, and
        /// fixes the two controller types this screen works with. The commands that come from the
        /// caller are not set here; OnRunStarting assigns them.
        /// </summary>
        public ModeloApresentacaoSprayerNavegacaoPonteHVeiculoGuia3D(Bus bus,
                                                                     MessageDialog messageDialog,
                                                                     NavigationController navigationController,
                                                                     OpenFileDialog openFileDialog,
                                                                     ServicoStatusEletronica servicoStatusEletronica,
                                                                     SynchronizationContext synchronizationContext,
                                                                     ModeloAplicacaoControladorPulverizacaoPonteH modeloAplicacaoControladorPulverizacaoPonteH,
                                                                     ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia,
                                                                     MonitorDispositivos monitorDispositivos,
                                                                     Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>> fabricaApresentacaoConfiguracaoTanque,
                                                                     Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes,
                                                                     Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa,
                                                                     Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao,
                                                                     Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho)
        {
            Bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;
            this.openFileDialog = openFileDialog;
            ServicoStatusEletronica = servicoStatusEletronica;
            SynchronizationContext = synchronizationContext;
            ModeloAplicacaoControladorPulverizacaoPonteH = modeloAplicacaoControladorPulverizacaoPonteH;
            ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
            ComandoCarregarShp = new SynchronizedCommand(FuncaoCarregarShp);
            ComandoCarregarDbf = new SynchronizedCommand(FuncaoCarregarDbf);
            ComandoCarregarBordaduraImportada = new SynchronizedCommand(FuncaoCarregarBordaduraImportada);
            ComandoCarregarLinhasImportadas = new SynchronizedCommand(FuncaoCarregarLinhasImportadas);
            ComandoListaAlarmes = new SynchronizedCommand(FuncaoListaAlarmes);
            ComandoConfiguracaoTanque = new SynchronizedCommand(FuncaoConfiguracaoTanque);
            ComandoTesteCalibrar = new SynchronizedCommand(FuncaoTesteCalibracao);
            ComandoSimularTrabalho = new SynchronizedCommand(FuncaoSimularTrabalho);
            ComandoDoseTaxaFixa = new SynchronizedCommand(FuncaoDoseTaxaFixa);
            // Leaving pops this screen off the navigation stack and does not change either
            // controller's status.
            ComandoSair = new SynchronizedCommand(() => navigationController.PopAsync(this));
            // ComandoAlterarComando and ComandoAlterarTime both end up sending the same
            // ComandoSetTimeTelemetria with the current TimeDose.
            ComandoAlterarComando = new SynchronizedCommand(TaskAlterarComando);
            ComandoAlterarTime = new SynchronizedCommand(TaskAlterarTime);
            ComandoAlterarStatusComDose = new SynchronizedCommand(TaskComandoAlterarStatusComDose);
            MonitorDispositivos = monitorDispositivos;
            this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
            this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
            this.fabricaApresentacaoTesteDeCalibracao = fabricaApresentacaoTesteDeCalibracao;
            this.fabricaApresentacaoDoseTaxaFixa = fabricaApresentacaoDoseTaxaFixa;
            this.fabricaApresentacaoSimularTrabalho = fabricaApresentacaoSimularTrabalho;

            // Index 0 holds the spraying controller type and index 1 the guided-vehicle type. The
            // sub-screen commands search this array by application type, and
            // FuncaoConfiguracaoTanque uses First, which throws if no spraying entry is found.
            identidadesTiposControlador = new IdentidadeTipoControlador[2];
            identidadesTiposControlador[0] = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Pulverizacao,
                                                                        (byte)IdentidadeTipoControladorPulverizacao.Pulverizador);

            identidadesTiposControlador[1] = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Veiculo,
                                                                           (byte)IdentidadeTipoControladorVeiculo.GuiaViaExterna);
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// The controller lookups are awaited here. The input commands and the power-off handler
        /// are therefore wired only after both lookups finish or give up.
        /// </summary>
        protected override async Task OnRunStarting(Collection<Tuple<TypeOfCommand, ICommand>> input)
        {
            #region Inscrições de Eventos

            // Subscribed before the lookups, so device entries added while they run are already
            // styled. OnRunFinishing removes this handler.
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;

            #endregion

            #region Inicializar os componentes

            // The order matters: the vehicle lookup reads sessaoDoDispositivo and
            // dispositivoControlandoPulv, and only the spraying lookup sets them.
            await ObterControladorPulverizacao().WithSync();
            await ObterControladorVeiculo().WithSync();

            #endregion

            // Input kinds outside these five are ignored. If a kind appears more than once, each
            // entry overwrites the earlier one, so the last one wins.
            foreach (Tuple<TypeOfCommand, ICommand> tuple in input)
                switch (tuple.Item1)
                {
                    case TypeOfCommand.Inicializar:
                        ComandoInicializar = tuple.Item2;
                        break;
                    case TypeOfCommand.AlterarStatus:
                        ComandoAlterarStatus = tuple.Item2;
                        break;
                    case TypeOfCommand.AlterarCorteSecao:
                        ComandoAlterarCorteSecao = tuple.Item2;
                        break;
                    case TypeOfCommand.AlterarStatusSecao:
                        ComandoAlteraStatusSecao = tuple.Item2;
                        break;
                    case TypeOfCommand.AlterarCorteSecaoSecao:
                        ComandoAlterarCorteSecaoSecao = tuple.Item2;
                        break;
                }

            // Subscribed last. From here on, an electronics power-off runs the status command of
            // whichever controller reports an active status.
            ServicoStatusEletronica.EletronicaDesligada += ServicoStatusEletronicaEletronicaDesligada;
        }

        /// <summary>
        /// Removes both subscriptions made in OnRunStarting, so the monitor's collection and the
        /// status service stop calling into this screen once it finishes.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            base.OnRunFinishing();
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
            ServicoStatusEletronica.EletronicaDesligada -= ServicoStatusEletronicaEletronicaDesligada;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fetches the device session, then the spraying controller record for this device. If no
        /// record exists, the application-side record is fetched or created first. A controller
        /// record is then created with four 3 m widths, the same kind of width list the vehicle
        /// re-initialisation passes. Any failure simply returns without showing a warning.
        /// </summary>
        protected async Task ObterControladorPulverizacao()
        {
            // The session is written to the field through the out parameter.
            // ObterControladorVeiculo later tests that field for null to decide whether to run at
            // all.
            Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> obter = await Bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (obter.TryGetValue(out sessaoDoDispositivo, out AvisosSessaoDoDispositivo aviso))
            {
                Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando> consultaDispositivoControlando =
                    await RepositorioDispositivoControlandoPulverizacao
                          .Obter(Bus,
                                 sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                 sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                 IdentidadeTipoControladorPulverizacao.Pulverizador)
                          .WithSync();

                // Obter only reads existing records. The fallback path below uses
                // ObterOuInicializar, which can create the records when they are missing.
                if (!consultaDispositivoControlando.TryGetValue(out dispositivoControlandoPulv, out AvisosDispositivoControlando avisoControlando))
                {
                    Result<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando> consultaDispositivoAplicando =
                        await RepositorioDispositivoAplicandoPulverizacao
                              .ObterOuInicializar(Bus,
                                                  sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                  sessaoDoDispositivo.Identidade.IdentidadeDispositivo)
                              .WithSync();

                    // The application-side record must be obtained before a controller record is
                    // created. If it cannot be obtained, the method stops without creating one.
                    if (!consultaDispositivoAplicando.TryGetValue(out DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao> dispositivoAplicando, out AvisosDispositivoAplicando avisoAplicando))
                        return;

                    Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando> inicializacaoDispositivoControlando =
                        await RepositorioDispositivoControlandoPulverizacao
                              .ObterOuInicializar(Bus,
                                                  sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                  sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                  IdentidadeTipoControladorPulverizacao.Pulverizador,
                                                  new Metre(3),
                                                  new Metre(3),
                                                  new Metre(3),
                                                  new Metre(3))
                              .WithSync();

                    // If this fails, dispositivoControlandoPulv keeps whatever TryGetValue left in
                    // it. When that is null, ObterControladorVeiculo skips the width alignment.
                    if (!inicializacaoDispositivoControlando.TryGetValue(out dispositivoControlandoPulv, out avisoControlando))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same fetch-or-create sequence for the guided-vehicle controller, then aligns
        /// the vehicle's section widths with the sprayer's.
        /// </summary>
        protected async Task ObterControladorVeiculo()
        {
            // A null session means the session fetch in ObterControladorPulverizacao did not
            // succeed, so there is no device identity to query with.
            if (sessaoDoDispositivo == null)
            {
                return;
            }

            Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando> consultaDispositivoControlando =
                await RepositorioDispositivoControlandoVeiculo
                      .Obter(Bus,
                             sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                             sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                             IdentidadeTipoControladorVeiculo.GuiaViaExterna)
                      .WithSync();

            if (!consultaDispositivoControlando.TryGetValue(out dispositivoControlandoVeiculo, out AvisosDispositivoControlando avisoControlando))
            {
                Result<DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo>, AvisosDispositivoAplicando> consultaDispositivoAplicando =
                    await RepositorioDispositivoAplicandoVeiculo
                          .ObterOuInicializar(Bus,
                                              sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                              sessaoDoDispositivo.Identidade.IdentidadeDispositivo)
                          .WithSync();

                if (!consultaDispositivoAplicando.TryGetValue(out DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo> dispositivoAplicando, out AvisosDispositivoAplicando avisoAplicando))
                    return;

                Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando> inicializacaoDispositivoControlando =
                    await RepositorioDispositivoControlandoVeiculo
                          .ObterOuInicializar(Bus,
                                              sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                              sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                              IdentidadeTipoControladorVeiculo.GuiaViaExterna,
                                              new Metre(3),
                                              new Metre(3),
                                              new Metre(3),
                                              new Metre(3))
                          .WithSync();

                if (!inicializacaoDispositivoControlando.TryGetValue(out dispositivoControlandoVeiculo, out avisoControlando))
                {
                    return;
                }
            }

            // Without a spraying controller there are no widths to copy, so the vehicle keeps
            // whatever sections it already has.
            if (dispositivoControlandoPulv == null)
            {
                return;
            }

            // Only the total widths are compared, as exact doubles. Example: sprayer sections of
            // 3, 3, 3 and 3 m sum to 12 m, and a vehicle total of 12 m changes nothing. Five 3 m
            // sprayer sections (15 m) against a 12 m vehicle re-initialise the vehicle with the
            // five sprayer widths. A different split with the same total, such as 6 and 6 m, is
            // not detected.
            Metre[] listLarguraPulv = dispositivoControlandoPulv.Secoes.Select(x => x.Largura).ToArray();
            double larguraPulv = listLarguraPulv.Select(x => x.Value).Sum();
            double larguraVeiculo = dispositivoControlandoVeiculo.Secoes.Sum(x => x.Largura.Value);
            if (larguraPulv != larguraVeiculo)
            {
                // Passes the sprayer's width array, so the vehicle receives the same sections in
                // the same order. The returned result is not inspected.
                await RepositorioDispositivoControlandoVeiculo
                      .ObterOuInicializar(Bus,
                                          sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                          sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                          IdentidadeTipoControladorVeiculo.GuiaViaExterna,
                                          listLarguraPulv)
                      .WithSync();
            }
        }

        /// <summary>
        /// Called by the status service when the electronics go off. Each controller is checked
        /// separately, and its status command runs only if it currently reports Status true. A null
        /// controller or a null status counts as not active.
        /// </summary>
        private void ServicoStatusEletronicaEletronicaDesligada(object sender, EventArgs e)
        {
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status == true)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
            }

            if (ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status == true)
            {
                ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
            }
        }

        /// <summary>
        /// Sends the telemetry time first, then runs both controllers' status commands. A failed
        /// send is only reported as a dialog inside TaskAlterarComando and does not stop the status
        /// commands. Unlike the sub-screen actions, this method does not check either controller's
        /// current Status first.
        /// </summary>
        private async Task TaskComandoAlterarStatusComDose()
        {
            await TaskAlterarComando().WithSync();
            ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
            ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
        }

        /// <summary>
        /// Sends ComandoSetTimeTelemetria to the spraying controller with the current TimeDose. If
        /// the reply is anything other than SemPendencias, it shows a critical dialog with the
        /// warning appended. Controlador is read without a null check, so the spraying controller
        /// model must already have one when this runs.
        /// </summary>
        private async Task TaskAlterarComando(object? dose = null)
        {
            AvisosControlador aviso = await Bus.Send(new ComandoSetTimeTelemetria(ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade, TimeDose)).WithSync();
            if (aviso != AvisosControlador.SemPendencias)
            {
                await messageDialog.ShowAsync(PulvAplicativo.NavegacaoErroAoEnviarComando + aviso, null, EventLevel.Critical).WithSync();
                return;
            }
        }

        /// <summary>
        /// Reports whether the vehicle is more than 10 away from point A. PontoA is converted with
        /// a UtmZoneRelative built from the vehicle's current position, and the distance of the
        /// resulting metre point from the origin is measured. Example: a converted point of (6, 8)
        /// gives 10 and returns false; (9, 8) gives about 12.04 and returns true. With no vehicle
        /// controller the method returns false.
        /// </summary>
        private bool CheckTerminarCurva()
        {
            if (ModeloAplicacaoControladorVeiculoGuia.Controlador == null)
            {
                return default;
            }

            var pos = ModeloAplicacaoControladorVeiculoGuia.Controlador.StatusControlador.Posicao;
            var utmPosCarro = new UtmZoneRelative(pos);
            var utmPos = utmPosCarro.ConvertGeoToUtm(ModeloAplicacaoControladorVeiculoGuia.PontoA);
            return utmPos.ToMetrePoint().Distance(Point2D.Zero) > 10;
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Styles device entries as they appear in the monitor's collection. Events without new
        /// items, such as Remove or Reset, return before anything is posted.
        /// </summary>
        private void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0) return;

            // The work is posted to the stored context and runs later, so the handler returns to
            // the code that raised the event right away.
            SynchronizationContext.Post(_ =>
            {
                switch (e.Action)
                {
                    // Only Add and Replace are handled. Any other action that carries new items,
                    // such as Move, is posted but changes nothing.
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Replace:
                        foreach (DispositivoTrabalhandoPorAplicacao dispositivoTrabalhandoPorAplicacao in e.NewItems)
                        {
                            // Vehicle entries are hidden and spraying entries are shown. Entries
                            // of any other application type are left untouched.
                            if (dispositivoTrabalhandoPorAplicacao.Identidade.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Veiculo)
                            {
                                dispositivoTrabalhandoPorAplicacao.Visivel = false;
                            }
                            else if (dispositivoTrabalhandoPorAplicacao.Identidade.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao)
                            {
                                dispositivoTrabalhandoPorAplicacao.Visivel = true;
                                // The same legend instances from the fields are assigned to every
                                // spraying entry, so all entries share them rather than getting
                                // their own copies.
                                dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Legenda = legendaTelemetriaApontamentoAlarme;
                                dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Visivel = false;
                                dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Legenda = legendaTelemetriaApontamentoAlarmeResumida;
                                dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Visivel = false;
                                dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.LegendaSecao = true;
                                dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.Legenda = legendaTelemetriaContinua;
                                // The continuous telemetry trail is tied to the
                                // ErroDosePorcentagem sensor and drawn with
                                // legendaTelemetriaContinua.
                                dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.IdentidadeSensor = FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem;
                            }
                        }

                        break;
                }
            }, null);
        }
        #endregion

        #region Local Variables
        /// <summary>
        /// Each field holds the picked file name and its open stream. The stream stays open until a
        /// new pick replaces it or an import disposes it and sets the field back to null.
        /// </summary>
        private Tuple<string, Stream> shpFile;
        private Tuple<string, Stream> dbfFile;
        /// <summary>
        /// Filled by ObterControladorPulverizacao; null means the session fetch did not succeed.
        /// </summary>
        private SessaoDoDispositivo? sessaoDoDispositivo;
        /// <summary>
        /// Set by the two lookups. The vehicle lookup reads the spraying record to copy its section
        /// widths.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoPulverizacao>? dispositivoControlandoPulv;
        private DispositivoControlando<ParametroTipoAplicacaoVeiculo>? dispositivoControlandoVeiculo;
        private float litrosMinutos;
        private float timeDose;

        /// <summary>
        /// Replaced in the constructor by the two-entry array.
        /// </summary>
        private IdentidadeTipoControlador[] identidadesTiposControlador = Array.Empty<IdentidadeTipoControlador>();

        /// <summary>
        /// Legend objects created once per screen and shared by every spraying entry styled in
        /// OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada.
        /// </summary>
        private readonly LegendWithPaint legendaTelemetriaApontamentoAlarme = new LegendaFixa(Colors.Red, new(1, Colors.Red, apontamento: true));
        private readonly LegendWithPaint legendaTelemetriaApontamentoAlarmeResumida = new LegendaCustomColorStrategy(new[] { Colors.Red, Colors.Yellow, Colors.Green, Colors.Blue }, 0, 3, 1, true);
        private readonly LegendWithPaint legendaTelemetriaContinua = new LegendaAscendingCustomStrategySprayer(new(150, 0, 255, 0), new(150, 255, 0, 0), 0, 10, 0, 4);

        #region Commands

        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        private readonly OpenFileDialog openFileDialog;

        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>> fabricaApresentacaoConfiguracaoTanque;
        private readonly Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes;
        private readonly Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao;
        private readonly Factory<PresenterBase<ModeloApresentacaoDoseTaxaFixa, IdentidadeTipoControlador[], float?>> fabricaApresentacaoDoseTaxaFixa;

        private string nomeShpFile = string.Empty;
        private string nomeDbfFile = string.Empty;

        private bool carregarShapeImportadoBoolean;

        private ICommand comandoCarregarShp;
        private ICommand comandoCarregarDbf;
        private ICommand comandoCarregarBordaduraImportada;
        private ICommand comandoCarregarLinhasImportadas;
        private ICommand comandoAlterarStatusComDose;
        private ICommand comandoInicializar;
        private ICommand comandoAlterarStatus;
        private ICommand comandoAlterarCorteSecao;
        private ICommand comandoAlterarCorteSecaoSecao;
        private ICommand comandoAlteraStatusSecao;
        private ICommand comandoSimularTrabalho;
        private ICommand comandoDoseTaxaFixa;
        private ICommand comandoSair;
        private bool showPanel1 = true;
        private bool showPanel2 = true;
        private bool isPanel1Expanded;

        #endregion

        #endregion

        #region Comandos
        /// <summary>
        /// Picks the geometry file. Only the first entry of the returned dictionary is kept, and
        /// the stream held before is disposed just before the new one replaces it. If the dialog
        /// returns no entries, the earlier pick and its stream stay as they were.
        /// </summary>
        private async Task FuncaoCarregarShp()
        {
            // Reset before picking, so a pair that is being changed is not left marked as
            // loadable.
            CarregarShapeImportadoBoolean = false;
            string filter = "shp";
            // On Android the dialog gets the "*" filter, so any file can be picked. The extension
            // is then checked only by name, in CheckIfFileCanBeLoaded.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
            {
                filter = "*";
            }

            Dictionary<string, Stream> file = await openFileDialog.OpenAsync(false, [filter]).WithSync();

            foreach (KeyValuePair<string, Stream> keyValuePair in file)
            {
                shpFile?.Item2.Dispose();
                shpFile = new(keyValuePair.Key, keyValuePair.Value);
                break;
            }

            if (shpFile != null)
            {
                NomeShpFile = shpFile.Item1;
            }

            // Validation runs only once both files of the pair are held, whichever one was picked
            // last.
            if (shpFile != null && dbfFile != null)
            {
                CheckIfFileCanBeLoaded();
            }
        }

        /// <summary>
        /// Follows the same flow as FuncaoCarregarShp for the attribute file, including disposal of
        /// the previous stream and the handling of an empty pick.
        /// </summary>
        private async Task FuncaoCarregarDbf()
        {
            CarregarShapeImportadoBoolean = false;
            string filter = "dbf";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
            {
                filter = "*";
            }

            Dictionary<string, Stream> file = await openFileDialog.OpenAsync(false, [filter]).WithSync();

            foreach (KeyValuePair<string, Stream> keyValuePair in file)
            {
                dbfFile?.Item2.Dispose();
                dbfFile = new(keyValuePair.Key, keyValuePair.Value);
                break;
            }

            if (dbfFile != null)
            {
                NomeDbfFile = dbfFile.Item1;
            }

            if (shpFile != null && dbfFile != null)
            {
                CheckIfFileCanBeLoaded();
            }
        }

        /// <summary>
        /// Marks the pair loadable when the names agree. Each name is split on '.', part 0 must
        /// match, and part 1 must be exactly "shp" or "dbf", case-sensitive. Example: "talhao.shp"
        /// with "talhao.dbf" passes; "talhao.v2.shp" fails because part 1 is "v2"; "Talhao.SHP"
        /// fails on case. On failure the flag is left false.
        /// </summary>
        private void CheckIfFileCanBeLoaded()
        {
            if (shpFile == null || dbfFile == null)
            {
                return;
            }

            string[] fileShp = shpFile.Item1.Split('.');
            string[] fileDbf = dbfFile.Item1.Split('.');
            if (fileShp.Length < 2 || fileDbf.Length < 2 ||
                fileShp[0] != fileDbf[0] ||
                fileShp[1] != "shp" ||
                fileDbf[1] != "dbf")
            {
                return;
            }

            CarregarShapeImportadoBoolean = true;
        }

        /// <summary>
        /// Imports a field boundary. The name check is repeated here, and on failure the method
        /// returns without disposing the streams, so the held pair stays until a new pick replaces
        /// it.
        /// </summary>
        private void FuncaoCarregarBordaduraImportada()
        {
            if (shpFile == null || dbfFile == null)
            {
                return;
            }

            string[] fileShp = shpFile.Item1.Split('.');
            string[] fileDbf = dbfFile.Item1.Split('.');
            if (fileShp.Length < 2 || fileDbf.Length < 2 ||
                fileShp[0] != fileDbf[0] ||
                fileShp[1] != "shp" ||
                fileDbf[1] != "dbf")
            {
                return;
            }

            // ReadShapeFile reads both open streams, and only polygon shapes are kept from the
            // result.
            ShapeMap shape = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);
            List<PolygonShape> shapes = shape.Shapes.OfType<PolygonShape>().ToList();

            // Exactly one polygon shape is required; zero or several both lead to the error
            // dialog.
            if (shapes.Count == 1)
            {
                // Each point is converted with shapefile Y passed first and X second to
                // Position2D. Every ring of the shape is converted, but only the first one is sent
                // as the boundary.
                GeoPolygon2D[] geoPolygon2Ds = shapes.SelectMany(p => p.Polygons.Select(x => new GeoPolygon2D(x.PolyLine2D.Points.Select(point => new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X))).ToArray())))
                                                      .ToArray();

                // CarregarShapeImportadoBoolean is cleared only on this success path.
                ModeloAplicacaoControladorVeiculoGuia.ComandoImportarBordadura.Execute(geoPolygon2Ds[0]);
                CarregarShapeImportadoBoolean = false;
            }
            else
            {
                // The dialog task is discarded without being awaited, so the cleanup below runs at
                // once.
                _ = messageDialog.ShowAsync(PulvAplicativo.ArquivoSelecionadoNaoEhPoligono, PulvAplicativo.Erro, EventLevel.Critical);
            }

            // The selection is closed and, with the shown names, cleared after every parse, whether
            // or not it succeeded, so the next import needs both files picked again.
            shpFile.Item2.Dispose();
            dbfFile.Item2.Dispose();
            shpFile = null;
            dbfFile = null;

            NomeShpFile = string.Empty;
            NomeDbfFile = string.Empty;
        }

        /// <summary>
        /// Imports guide lines. Unlike the boundary import, any number of polyline shapes is
        /// accepted, and every part of every shape is flattened into one array, in the order the
        /// parser returns them.
        /// </summary>
        private void FuncaoCarregarLinhasImportadas()
        {
            if (shpFile == null || dbfFile == null)
            {
                return;
            }

            string[] fileShp = shpFile.Item1.Split('.');
            string[] fileDbf = dbfFile.Item1.Split('.');
            if (fileShp.Length < 2 || fileDbf.Length < 2 ||
                fileShp[0] != fileDbf[0] ||
                fileShp[1] != "shp" ||
                fileDbf[1] != "dbf")
            {
                return;
            }
            ShapeMap shape = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);

            List<PolyLineShape> shapes = shape.Shapes.OfType<PolyLineShape>().ToList();

            // A file with no polyline shapes, for example a polygon-only file, shows the error
            // dialog instead.
            if (shapes.Count > 0)
            {
                // Points are converted as in the boundary import, with Y first and X second.
                GeoPolyLine2D[] geoPolyLine2Ds = shapes.SelectMany(x => x.PolyLines.Select(y => new GeoPolyLine2D(y.Points.Select(point => new Position2D(new ArcDegree(point.Y), new ArcDegree(point.X))).ToArray())))
                                                       .ToArray();

                // The whole flattened array is passed in a single call.
                ModeloAplicacaoControladorVeiculoGuia.ComandoImportarLinhas.Execute(geoPolyLine2Ds);
                CarregarShapeImportadoBoolean = false;
            }
            else
            {
                _ = messageDialog.ShowAsync(PulvAplicativo.ArquivoSelecionadoNaoSaoLinhas, PulvAplicativo.Erro, EventLevel.Critical);
            }

            shpFile.Item2.Dispose();
            dbfFile.Item2.Dispose();
            shpFile = null;
            dbfFile = null;

            NomeShpFile = string.Empty;
            NomeDbfFile = string.Empty;
        }

        /// <summary>
        /// Opens the alarm list for the job selected in the vehicle controller model.
        /// TrabalhoSelecionado is read without a null check, so a job must be selected before this
        /// runs.
        /// </summary>
        private async Task FuncaoListaAlarmes()
        {
            await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create(), ModeloAplicacaoControladorVeiculoGuia.TrabalhoSelecionado.Identidade).WithSync();
        }

        /// <summary>
        /// Before the tank screen opens, both controllers' status commands run only when both
        /// report Status true; if just one is active, neither is touched. The screen receives the
        /// spraying controller type and the refill quantity, or 0 when the indicator has no value.
        /// </summary>
        private async Task FuncaoConfiguracaoTanque()
        {
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status == true
              && ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status == true)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
                ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
            }

            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoTanque.Create(),
                                                 new Tuple<IdentidadeTipoControlador, float>(identidadesTiposControlador.Where(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Pulverizacao).First(),
                                                                                             ModeloAplicacaoControladorPulverizacaoPonteH.Indicadores.QuantidadedeAbastecimento ?? 0)).WithSync();
        }

        /// <summary>
        /// Uses the same status handling as FuncaoConfiguracaoTanque. The spraying controller type
        /// is found with FirstOrDefault, and a new default identity is used if none matches.
        /// </summary>
        private async Task FuncaoTesteCalibracao()
        {
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status == true
              && ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status == true)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
                ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
            }

            await navigationController.PushAsync(fabricaApresentacaoTesteDeCalibracao.Create(),
                                                 identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
        }

        /// <summary>
        /// Follows the same pattern for the simulation screen, passing the spraying controller
        /// type.
        /// </summary>
        private async Task FuncaoSimularTrabalho()
        {
            if (ModeloAplicacaoControladorPulverizacaoPonteH.Controlador?.StatusControlador?.Status == true
              && ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status == true)
            {
                ModeloAplicacaoControladorPulverizacaoPonteH.ComandoAlterarStatus.Execute(null);
                ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
            }

            await navigationController.PushAsync(fabricaApresentacaoSimularTrabalho.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
        }

        /// <summary>
        /// Waits for the fixed-rate screen to close and passes its nullable result to
        /// TaskAlterarComando, which sends the current TimeDose. The send happens even when the
        /// screen returns null.
        /// </summary>
        private async Task FuncaoDoseTaxaFixa()
        {
            var dose = await navigationController.PushAsync(fabricaApresentacaoDoseTaxaFixa.Create(), new[] { identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador()) }).WithSync();
            await TaskAlterarComando(dose).WithSync();
        }

        /// <summary>
        /// Sends the same telemetry-time command as TaskAlterarComando and shows a critical dialog
        /// for any reply other than SemPendencias.
        /// </summary>
        private async Task TaskAlterarTime()
        {
            AvisosControlador aviso = await Bus.Send(new ComandoSetTimeTelemetria(ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorPulverizacaoPonteH.Controlador.Identidade, TimeDose)).WithSync();
            if (aviso != AvisosControlador.SemPendencias)
            {
                await messageDialog.ShowAsync(PulvAplicativo.NavegacaoErroAoEnviarComando + aviso, null, EventLevel.Critical).WithSync();
            }
        }
        #endregion
    }
}
#pragma warning restore CA1822 // Mark members as static
