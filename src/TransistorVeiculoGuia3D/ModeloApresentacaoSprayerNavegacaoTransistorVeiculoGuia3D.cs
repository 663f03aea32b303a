/*
 * Screen model for spraying navigation that drives a transistor spray controller and a guidance
 * vehicle controller together. When the screen starts running, it subscribes to the monitor's
 * collection of working devices and loads or creates the controlling devices for the current
 * device session. It loads the sprayer first, because the vehicle step reads the session and the
 * sprayer's section widths. It then runs or stores the commands passed in as input. The load
 * commands keep a picked .shp/.dbf pair in shared fields until an import of a boundary or of lines
 * uses and clears them. Other commands stop running controllers and push child screens.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo;
using Solribex.Mathematics.Model.Dimensions;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Legends;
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
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia3D
{
	/// <summary>
	/// The run input is a list of (TypeOfCommand, ICommand) pairs consumed once in OnRunStarting,
	/// and the screen produces no result (Void).
	/// </summary>
	public class
		ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D : PresentationModelBase<
			Collection<Tuple<TypeOfCommand, ICommand>>, Void>
	{
		/// <summary>
		/// Single legend instance that the collection-changed handler assigns to the alarm-pointing
		/// collection of every non-vehicle entry, so all those entries share it.
		/// </summary>
		private readonly LegendWithPaint legendaTelemetriaApontamentoAlarme = new LegendaFixa(Colors.Red, new Paint(1f, Colors.Red));
		/// <summary>
		/// Multi-colour legend shared by the summarized alarm-pointing collection of every
		/// non-vehicle entry. Its numeric arguments are passed to the constructor as they stand.
		/// </summary>
		private readonly LegendWithPaint legendaTelemetriaApontamentoAlarmeResumida = new LegendaCustomColorStrategy(new Color[]
		{
			Colors.Red,
			Colors.Yellow,
			Colors.Green,
			Colors.Blue
		}, 0f, 3f, 1f, true);
		/// <summary>
		/// Legend assigned to each non-vehicle entry's continuous telemetry, together with the
		/// dose-error-percentage sensor identity set in the same handler.
		/// </summary>
		private readonly LegendWithPaint legendaTelemetriaContinua = new Utils.LegendaAscendingCustomStrategySprayer(new Color(150, 0, 255, 0),
			new Color(150, 255, 0, 0), 0f, 10f, 0f, 4);

		/// <summary>
		/// Only stores dependencies and wraps each action in a SynchronizedCommand here. No bus or
		/// controller work happens until OnRunStarting, so the controlling-device fields stay null
		/// until the screen runs.
		/// </summary>
		public ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia3D(Bus bus,
			MessageDialog messageDialog,
			NavigationController navigationController,
			OpenFileDialog openFileDialog,
			System.Threading.SynchronizationContext synchronizationContext,
			ModeloAplicacaoControladorPulverizacaoTransistor modeloAplicacaoControladorPulverizacaoTransistor,
			ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia,
			MonitorDispositivos monitorDispositivos,
			Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>>
				fabricaApresentacaoConfiguracaoTanque,
			Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>>
				fabricaApresentacaoListaDeAlarmes,
			Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>>
				fabricaApresentacaoTesteDeCalibracao,
			Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>>
				fabricaApresentacaoSimularTrabalho)
		{
			Bus = bus;
			this.messageDialog = messageDialog;
			this.navigationController = navigationController;
			this.openFileDialog = openFileDialog;
			SynchronizationContext = synchronizationContext;
			ModeloAplicacaoControladorPulverizacaoTransistor = modeloAplicacaoControladorPulverizacaoTransistor;
			ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
			ComandoCarregarShp = new SynchronizedCommand(FuncaoCarregarShp, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoCarregarDbf = new SynchronizedCommand(FuncaoCarregarDbf, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoCarregarBordaduraImportada = new SynchronizedCommand(FuncaoCarregarBordaduraImportada, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoCarregarLinhasImportadas = new SynchronizedCommand(FuncaoCarregarLinhasImportadas, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoListaAlarmes = new SynchronizedCommand(FuncaoListaAlarmes, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoConfiguracaoTanque = new SynchronizedCommand(FuncaoConfiguracaoTanque, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoTesteCalibrar = new SynchronizedCommand(FuncaoTesteCalibracao, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoSimularTrabalho = new SynchronizedCommand(FuncaoSimularTrabalho, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			// Closes this screen by popping it from the navigation stack. The lambda captures the
			// constructor parameter, which is the same instance stored in the field.
			ComandoSair = new SynchronizedCommand(() => navigationController.PopAsync(this), SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			ComandoAlterarComando = new SynchronizedCommand(TaskAlterarComando, SynchronizationBehavior.SynchronizeWhenCanExecuteChanges);
			MonitorDispositivos = monitorDispositivos;
			this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
			this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
			this.fabricaApresentacaoTesteDeCalibracao = fabricaApresentacaoTesteDeCalibracao;
			this.fabricaApresentacaoSimularTrabalho = fabricaApresentacaoSimularTrabalho;
			// One identity per application type. The tank, calibration and simulation commands
			// look up the spraying entry here, so removing it would make the First() lookups
			// throw.
			identidadesTiposControlador = new IdentidadeTipoControlador[]
			{
				new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Pulverizacao, 2),
				new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Veiculo, 1)
			};
		}

		public Bus Bus { get; }

		/// <summary>
		/// Raises PropertyChanged only when the value really changes, like the other notifying
		/// setters in this class.
		/// </summary>
		public bool MenuEnabled
		{
			get => menuEnabled;
			set
			{
				if (menuEnabled == value) return;
				menuEnabled = value;
				OnPropertyChanged(nameof(MenuEnabled));
			}
		}

		private bool menuEnabled = true;

		/// <summary>
		/// Value sent as the theoretical dose whenever ComandoAlterarComando runs.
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

		public System.Threading.SynchronizationContext SynchronizationContext { get; }

		public ModeloAplicacaoControladorPulverizacaoTransistor ModeloAplicacaoControladorPulverizacaoTransistor { get; }

		public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }

		public MonitorDispositivos MonitorDispositivos { get; }

		private float litrosMinutos;

		/// <summary>
		/// The handler is attached before the awaits, so entries added while the controllers are
		/// being loaded are styled too. The two loaders must run in this order, because the vehicle
		/// loader needs the session and the sprayer device set by the first.
		/// </summary>
		protected override async System.Threading.Tasks.Task OnRunStarting(
			Collection<Tuple<TypeOfCommand, ICommand>> input)
		{
			MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao
				.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;

			await ObterControladorPulverizacao().WithSync();
			await ObterControladorVeiculo().WithSync();
			// Pairs are handled in list order. An Inicializar command runs at once with a null
			// parameter. For the three stored kinds, a later pair of the same kind overwrites an
			// earlier one, and any other kind is ignored.
			foreach (var command in input)
			{
				switch (command.Item1)
				{
					case TypeOfCommand.Inicializar:
						command.Item2.Execute(null);
						break;
					case TypeOfCommand.AlterarStatus:
						ComandoAlterarStatus = command.Item2;
						break;
					case TypeOfCommand.AlterarCorteSecao:
						ComandoAlterarCorteSecao = command.Item2;
						break;
					case TypeOfCommand.AlterarStatusSecao:
						ComandoAlteraStatusSecao = command.Item2;
						break;
				}
			}
		}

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
		/// Holds the name of the picked shapefile. An import attempt resets it to empty.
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
		/// Becomes true only when CheckIfFileCanBeLoaded accepts the picked pair. Each new pick and
		/// each successful import set it back to false.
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

		private bool statusPulvGuia;
		private string nomeShpFile = string.Empty;
		private string nomeDbfFile = string.Empty;
		/// <summary>
		/// Name and open stream returned by the file dialog. This class disposes the stream when a
		/// new file replaces it or after an import attempt.
		/// </summary>
		private System.Tuple<string, System.IO.Stream>? shpFile;
		private System.Tuple<string, System.IO.Stream>? dbfFile;
		private bool carregarShapeImportadoBoolean;

		/// <summary>
		/// Asks the bus for the device session. It then looks up the transistor spraying
		/// controlling device. If that device is missing, it first makes sure the spraying applying
		/// device exists and then creates the controlling device with four default sections. Any
		/// failed step returns and leaves dispositivoControlandoPulv unset.
		/// </summary>
		protected async System.Threading.Tasks.Task ObterControladorPulverizacao()
		{
			var sessao = await Bus.Send(new ObterSessaoDoDispositivo()).WithSync();
			if (sessao.TryGetValue(out sessaoDoDispositivo, out var _))
			{
				var consultaDispositivoControlando = await RepositorioDispositivoControlandoPulverizacao
					.Obter(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
						sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
						IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor).WithSync();
				// Creation is attempted only when the plain lookup does not find the controlling
				// device.
				if (!consultaDispositivoControlando.TryGetValue(out dispositivoControlandoPulv!, out _))
				{
					var consultaDispositivoAplicando = await RepositorioDispositivoAplicandoPulverizacao
						.ObterOuInicializar(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
							sessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();
					// A controlling device is created only after the applying device has been
					// obtained or initialized. If that fails, the method stops here.
					if (!consultaDispositivoAplicando.TryGetValue(out _, out _)) return;
					// Default layout of four sections, each Metre(3), used only when the device
					// has to be created.
					var inicializacaoDispositivoControlando = await RepositorioDispositivoControlandoPulverizacao
						.ObterOuInicializar(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
							sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
							IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor, [new Metre(3), new Metre(3), new Metre(3), new Metre(3)]).WithSync();
					if (!inicializacaoDispositivoControlando.TryGetValue(out dispositivoControlandoPulv!, out _))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Does the same lookup-or-create steps for the vehicle guidance device. It depends on
		/// sessaoDoDispositivo from ObterControladorPulverizacao, and it returns at once when that
		/// field is null.
		/// </summary>
		protected async System.Threading.Tasks.Task ObterControladorVeiculo()
		{
			if (sessaoDoDispositivo == null)
			{
				return;
			}
			var consultaDispositivoControlando = await RepositorioDispositivoControlandoVeiculo
				.Obter(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
					sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
					IdentidadeTipoControladorVeiculo.VeiculoGuia, default).WithSync();
			if (!consultaDispositivoControlando.TryGetValue(out dispositivoControlandoVeiculo!, out _))
			{
				var consultaDispositivoAplicando = await RepositorioDispositivoAplicandoVeiculo
					.ObterOuInicializar(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
						sessaoDoDispositivo.Identidade.IdentidadeDispositivo, default)
					.WithSync();
				if (!consultaDispositivoAplicando.TryGetValue(out _, out _))
					return;

				var inicializacaoDispositivoControlando = await RepositorioDispositivoControlandoVeiculo
					.ObterOuInicializar(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
						sessaoDoDispositivo.Identidade.IdentidadeDispositivo, IdentidadeTipoControladorVeiculo.VeiculoGuia, [new Metre(3), new Metre(3), new Metre(3), new Metre(3)])
					.WithSync();
				if (!inicializacaoDispositivoControlando.TryGetValue(out dispositivoControlandoVeiculo!, out _))
				{
					return;
				}
			}

			// Without a sprayer device there are no widths to copy, so the vehicle keeps whatever
			// sections it already has.
			if (dispositivoControlandoPulv is null)
			{
				return;
			}

			// The sprayer's section widths are handed to the vehicle controller, only when they
			// differ, so that both describe the same section layout. For example, four 3 m sprayer
			// sections give the vehicle four 3 m sections.
			var listLarguraPulv = dispositivoControlandoPulv.Secoes!.Select(x => x.Largura)
				.ToArray();
			// The two width arrays are compared in order with their default equality. A different
			// count or order triggers re-initialization: for example, sprayer [2, 3] against
			// vehicle [3, 2] counts as different.
			var listLarguraVeiculo =
				dispositivoControlandoVeiculo.Secoes!.Select(x => x.Largura).ToArray();
			if (!listLarguraPulv.SequenceEqual(listLarguraVeiculo))
			{
				// The result of this call is not inspected, and dispositivoControlandoVeiculo is
				// not reassigned. The field still holds the device as it was read before the
				// widths were synced.
				await RepositorioDispositivoControlandoVeiculo
						.ObterOuInicializar(Bus, sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
							sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
							IdentidadeTipoControladorVeiculo.VeiculoGuia, listLarguraPulv).WithSync();
			}
		}

		/// <summary>
		/// Detaches the handler attached in OnRunStarting, so entries added after the screen closes
		/// are no longer changed by this model.
		/// </summary>
		protected override System.Threading.Tasks.Task OnRunFinishing()
		{
			base.OnRunFinishing();
			MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao
				.CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
			return System.Threading.Tasks.Task.CompletedTask;
		}

		/// <summary>
		/// Built in the constructor. The setter still notifies in case the view or another caller
		/// replaces it.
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

		public ICommand ComandoConfiguracaoTanque { get; }

		public ICommand ComandoTesteCalibrar { get; }

		public ICommand ComandoAlterarComando { get; }

		/// <summary>
		/// Stays unset until OnRunStarting receives an AlterarStatus pair, and holds the last such
		/// command given.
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

		/// <summary>
		/// Computed on each read with no change notification raised for it in this class. It is
		/// true only when both controllers and their statuses exist and both report Status true; a
		/// missing controller or status gives false.
		/// </summary>
		public bool StatusControladores
		{
			get
			{
				return ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador is { Status: true } &&
				       ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.Status is
					       true;
			}
		}

		/// <summary>
		/// Same rule as StatusControladores, applied to the CorteSecao flag of both controller
		/// statuses.
		/// </summary>
		public bool StatusCorteSecao
		{
			get
			{
				return ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador is { CorteSecao: true } &&
				       ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.CorteSecao is
					       true;
			}
		}

		/// <summary>
		/// This is evaluated on every read, and it is false while no guidance controller or status
		/// exists.
		/// </summary>
		public bool CheckIfTerminarCurva => CheckTerminarCurva();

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

		public IdentidadeTrabalho IdentidadeTrabalho
		{
			get => identidadeTrabalho;
			set
			{
				if (identidadeTrabalho == value) return;
				identidadeTrabalho = value;
				OnPropertyChanged(nameof(IdentidadeTrabalho));
			}
		}

		/// <summary>
		/// Sends ComandoSetDoseTeorica with the spray controller's device identity, its own
		/// identity and LitrosMinutos. Any reply other than CommandAccepted is shown to the user
		/// with the warning value appended to the error text. Without a spray controller, nothing
		/// is sent.
		/// </summary>
		private async Task TaskAlterarComando()
		{
			if (ModeloAplicacaoControladorPulverizacaoTransistor.Controlador is null) return;
			var aviso = await Bus.Send(new ComandoSetDoseTeorica(
				ModeloAplicacaoControladorPulverizacaoTransistor.Controlador!.Identidade
					.IdentidadeDispositivo,
				ModeloAplicacaoControladorPulverizacaoTransistor.Controlador.Identidade,
				LitrosMinutos)).WithSync();
			if (aviso != AvisosControlador.CommandAccepted)
			{
				await messageDialog
					.ShowAsync(PulvAplicativo.NavegacaoErroAoEnviarComando + aviso).WithSync();
			}
		}

		/// <summary>
		/// Clears the ready flag first, so a half-changed pair is never importable. On Android the
		/// filter becomes "*", so any file can be picked there and the name check decides later.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoCarregarShp()
		{
			CarregarShapeImportadoBoolean = false;
			var filter = "shp";
			if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
					System.Runtime.InteropServices.OSPlatform.Create("Android")))
			{
				filter = "*";
			}

			var file = await openFileDialog.OpenAsync(false, new[] { filter }).WithSync();
			// Only the first entry returned by the dialog is used. The previous stream is disposed
			// just before it is replaced. An empty result keeps the earlier selection and name.
			foreach (var keyValuePair in file)
			{
				shpFile?.Item2.Dispose();
				shpFile = new Tuple<string, System.IO.Stream>(keyValuePair.Key, keyValuePair.Value);
				break;
			}

			if (shpFile != null)
			{
				NomeShpFile = shpFile.Item1;
			}

			// The pair is checked only once both halves are present, so picking the .dbf first and
			// the .shp second works as well.
			if (shpFile != null && dbfFile != null)
			{
				CheckIfFileCanBeLoaded();
			}
		}

		/// <summary>
		/// Mirror of FuncaoCarregarShp for the attribute file, and it shares the same ready flag.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoCarregarDbf()
		{
			CarregarShapeImportadoBoolean = false;
			var filter = "dbf";
			if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
					System.Runtime.InteropServices.OSPlatform.Create("Android")))
			{
				filter = "*";
			}

			var file = await openFileDialog.OpenAsync(false, new[] { filter }).WithSync();
			foreach (var keyValuePair in file)
			{
				dbfFile?.Item2.Dispose();
				dbfFile = new Tuple<string, System.IO.Stream>(keyValuePair.Key, keyValuePair.Value);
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
		/// Splits both names on '.' and compares the first two parts with case-sensitive string
		/// equality. For example, "talhao.shp" and "talhao.dbf" pass. "talhao.v2.shp" fails because
		/// its second part is "v2", and "TALHAO.SHP" fails on case.
		/// </summary>
		private void CheckIfFileCanBeLoaded()
		{
			if (shpFile == null || dbfFile == null)
			{
				return;
			}

			var nomeArquivoShp = shpFile.Item1.Split('.');
			var nomeArquivoDbf = dbfFile.Item1.Split('.');
			if (nomeArquivoShp.Length < 2 || nomeArquivoDbf.Length < 2 ||
			    nomeArquivoShp[0] != nomeArquivoDbf[0] ||
			    nomeArquivoShp[1] != "shp" ||
			    nomeArquivoDbf[1] != "dbf")
			{
				return;
			}

			CarregarShapeImportadoBoolean = true;
		}

		/// <summary>
		/// Repeats the name check because the command can run whatever the ready flag says. A
		/// failed check returns without disposing anything, so the selection stays. It parses both
		/// streams and accepts exactly one polygon shape. Point Y is passed first and X second to
		/// Position2D.
		/// </summary>
		private void FuncaoCarregarBordaduraImportada()
		{
			if (shpFile == null || dbfFile == null)
			{
				return;
			}

			var nomeArquivoShp = shpFile.Item1.Split('.');
			var nomeArquivoDbf = dbfFile.Item1.Split('.');
			if (nomeArquivoShp.Length < 2 || nomeArquivoDbf.Length < 2 ||
			    nomeArquivoShp[0] != nomeArquivoDbf[0] ||
			    nomeArquivoShp[1] != "shp" ||
			    nomeArquivoDbf[1] != "dbf")
			{
				return;
			}

			var map = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);
			var polygonShapeList = map.Shapes.OfType<PolygonShape>().ToList();
			if (polygonShapeList.Count == 1)
			{
				var geoPolygon = polygonShapeList.SelectMany(p => p.Polygons.Select(x =>
					new GeoPolygon2D(x.PolyLine2D.Points.Select(point => new Position2D(
							new ArcDegree(point.Y), new ArcDegree(point.X)))
						.ToArray()))).ToArray();
				// Only the first GeoPolygon2D built from that one shape is sent to the guidance
				// model's boundary import.
				ModeloAplicacaoControladorVeiculoGuia.ComandoImportarBordadura.Execute(geoPolygon[0]);
				CarregarShapeImportadoBoolean = false;
			}
			else
			{
				// The message is not awaited, so the cleanup below runs straight away while the
				// dialog is still open.
				messageDialog.ShowAsync(
					PulvAplicativo.ArquivoSelecionadoNaoEhPoligono,
					PulvAplicativo.Erro);
			}
			// The streams are closed and, with the names, cleared after every attempt, whether it
			// succeeded or not, so another import needs a freshly picked pair.
			shpFile.Item2.Dispose();
			dbfFile.Item2.Dispose();
			shpFile = null;
			dbfFile = null;
			NomeShpFile = string.Empty;
			NomeDbfFile = string.Empty;
		}

		/// <summary>
		/// Runs the same validation as the boundary import, but accepts one or more polyline
		/// shapes. Every polyline of every shape is flattened into one array: for example, shapes
		/// with 2 and 3 polylines send 5 GeoPolyLine2D to ComandoImportarLinhas at once.
		/// </summary>
		private void FuncaoCarregarLinhasImportadas()
		{
			if (shpFile == null || dbfFile == null)
			{
				return;
			}

			var nomeArquivoShp = shpFile.Item1.Split('.');
			var nomeArquivoDbf = dbfFile.Item1.Split('.');
			if (nomeArquivoShp.Length < 2 || nomeArquivoDbf.Length < 2 ||
			    nomeArquivoShp[0] != nomeArquivoDbf[0] ||
			    nomeArquivoShp[1] != "shp" ||
			    nomeArquivoDbf[1] != "dbf")
			{
				return;
			}

			var map = ShapefileParser.ReadShapeFile(shpFile.Item2, dbfFile.Item2);
			var polyLineShapeList = map.Shapes.OfType<PolyLineShape>().ToList();
			if (polyLineShapeList.Count > 0)
			{
				var geoPolyLine = polyLineShapeList.SelectMany(x => x.PolyLines.Select(y =>
					new GeoPolyLine2D(y.Points.Select(point => new Position2D(
							new ArcDegree(point.Y), new ArcDegree(point.X)))
						.ToArray()))).ToArray();
				ModeloAplicacaoControladorVeiculoGuia.ComandoImportarLinhas.Execute(geoPolyLine);
				CarregarShapeImportadoBoolean = false;
			}
			else
			{
				messageDialog.ShowAsync(
					PulvAplicativo.ArquivoSelecionadoNaoSaoLinhas,
					PulvAplicativo.Erro);
			}
			// Runs the same cleanup as the boundary import on both the success and the error path.
			shpFile.Item2.Dispose();
			dbfFile.Item2.Dispose();
			shpFile = null;
			dbfFile = null;
			NomeShpFile = string.Empty;
			NomeDbfFile = string.Empty;
		}


		/// <summary>
		/// Replaced by the two-entry array in the constructor, so the empty initial value is never
		/// seen by the commands.
		/// </summary>
		private IdentidadeTipoControlador[] identidadesTiposControlador = Array.Empty<IdentidadeTipoControlador>();

		/// <summary>
		/// Opens the alarm list for the work currently selected in the guidance model, passing that
		/// work's identity as the screen's input.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoListaAlarmes()
		{
			await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create(), ModeloAplicacaoControladorVeiculoGuia.TrabalhoSelecionado.Identidade)
				.WithSync();
		}

		/// <summary>
		/// ComandoAlterarStatus runs only when the spray controller reports Status true, so it is
		/// never invoked on a stopped controller. The tank screen then receives the spraying
		/// identity and the refill quantity, or 0 when that indicator is null.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoConfiguracaoTanque()
		{
			if (ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador is { Status: true })
			{
				ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
			}

			await navigationController.PushAsync(fabricaApresentacaoConfiguracaoTanque.Create(),
				new Tuple<IdentidadeTipoControlador, float>(identidadesTiposControlador.Where(x =>
						x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Pulverizacao)
					.First(), ModeloAplicacaoControladorPulverizacaoTransistor.IndicadoresParaTela.QuantidadedeAbastecimento ?? 0f)).WithSync();
		}

		/// <summary>
		/// Executes the spray controller's status command only when Status is true, then opens
		/// calibration. The lookup compares against IdentidadeTipoAplicacao.Pulverizacao and falls
		/// back to a default IdentidadeTipoControlador when nothing matches.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoTesteCalibracao()
		{
			if (ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador is { Status: true })
			{
				ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
			}

			await navigationController.PushAsync(fabricaApresentacaoTesteDeCalibracao.Create(),
				identidadesTiposControlador.FirstOrDefault(x =>
					x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
		}

		/// <summary>
		/// Both status commands are executed only when both controllers report Status true. If just
		/// one is running, neither is touched and the else branch opens the screen directly. The
		/// two branches use different lookups: FirstOrDefault with a default value here, and First,
		/// which throws on no match, below.
		/// </summary>
		private async System.Threading.Tasks.Task FuncaoSimularTrabalho()
		{
			if (ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador is { Status: true } &&
			    ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status is true)
			{
				ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
				ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);
				await navigationController.PushAsync(fabricaApresentacaoSimularTrabalho.Create(),
					identidadesTiposControlador.FirstOrDefault(x =>
						x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Pulverizacao, new IdentidadeTipoControlador())).WithSync();
			}
			else
			{
				await navigationController.PushAsync(fabricaApresentacaoSimularTrabalho.Create(),
					identidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Pulverizacao)).WithSync();
			}
		}

		/// <summary>
		/// Builds a UTM frame from the vehicle's current position and converts PontoA into that
		/// frame in metres. It returns true when PontoA is more than 10 from the frame origin: 12
		/// gives true, and exactly 10 gives false.
		/// </summary>
		private bool CheckTerminarCurva()
		{
			if (ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador is null)
			{
				return false;
			}

			return new UtmZoneRelative(ModeloAplicacaoControladorVeiculoGuia.Controlador.StatusControlador.Posicao)
				.ConvertGeoToUtm(ModeloAplicacaoControladorVeiculoGuia.PontoA).ToMetrePoint()
				.Distance(ref Point2D.Zero) > 10;
		}

		// Fica escutando para sempre que uma nova aplicação for trabalhando, esconde o veículo na tela do dispositivo
		private void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(object? sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Events without new items, such as Remove and Reset, leave here, so their cases in
			// the switch below are never reached with work to do.
			if (e.NewItems == null || e.NewItems.Count == 0)
			{
				return;
			}

			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				{
					foreach (var item in e.NewItems)
					{
						// Items that are not working-device entries are skipped silently.
						if (item is not DispositivoTrabalhandoPorAplicacao dispositivoTrabalhandoPorAplicacao)
						{
							continue;
						}

						// Vehicle entries are hidden entirely. Every other entry keeps its
						// visibility but gets shared legends, hidden alarm layers and continuous
						// telemetry keyed to the dose-error-percentage sensor.
						if (dispositivoTrabalhandoPorAplicacao.Identidade.IdentidadeTipoAplicacao ==
						    IdentidadeTipoAplicacao.Veiculo)
						{
							dispositivoTrabalhandoPorAplicacao.Visivel = false;
						}
						else
						{
							dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Legenda =
								legendaTelemetriaApontamentoAlarme;
							dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Visivel = false;

							dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Legenda =
								legendaTelemetriaApontamentoAlarmeResumida;
							dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Visivel = false;

							dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.LegendaSecao =
								true;
							dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.IdentidadeSensor =
								FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem;
							dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.Legenda =
								legendaTelemetriaContinua;
						}
					}

					break;
				}
				// Removed, moved or reset entries need no undoing, since only newly added or
				// replacing entries are styled.
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					break;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
					break;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
					break;
			}
		}

		/// <summary>
		/// Backing fields for the notifying command properties above.
		/// </summary>
		private ICommand comandoCarregarShp;
		private ICommand comandoCarregarDbf;
		private ICommand comandoCarregarBordaduraImportada;
		private ICommand comandoCarregarLinhasImportadas;
		private ICommand comandoAlterarStatus;
		private ICommand comandoAlterarCorteSecao;
		private ICommand comandoAlteraStatusSecao;
		private ICommand comandoSimularTrabalho;
		private InformacaoShapePoligono informacaoShapePoligono;
		private ICommand comandoSair;
		private MessageDialog messageDialog;
		private NavigationController navigationController;
		private OpenFileDialog openFileDialog;
		private Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float>, Void>> fabricaApresentacaoConfiguracaoTanque;
		private Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes;
		private Factory<PresenterBase<ModeloApresentacaoTesteDeCalibracao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao;
		private Factory<PresenterBase<ModeloApresentacaoSimularVelocidade, IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho;
		private IdentidadeTrabalho identidadeTrabalho;
		/// <summary>
		/// Set by ObterControladorPulverizacao and read by ObterControladorVeiculo, which is why
		/// the two loaders must run in that order.
		/// </summary>
		private SessaoDoDispositivo? sessaoDoDispositivo;
		/// <summary>
		/// Filled by the two loaders and compared by section width in ObterControladorVeiculo.
		/// Either stays null when its lookup and creation both fail.
		/// </summary>
		private DispositivoControlando<ParametroTipoAplicacaoPulverizacao>? dispositivoControlandoPulv;
		private DispositivoControlando<ParametroTipoAplicacaoVeiculo>? dispositivoControlandoVeiculo;
	}
}
