/*
 * Backs a sprayer navigation screen that pairs a guidance-vehicle controller with a transistor
 * spraying controller. The constructor wires each ICommand to a private handler. OnRunStarting
 * subscribes to the device monitor's collection and adopts or runs the commands passed in, and
 * OnRunFinishing removes that subscription. Device items arriving in that collection have their
 * legends set, or are hidden if they belong to the vehicle. Shapefile import keeps a .shp stream
 * and a .dbf stream in shared fields, filled by two pick commands in either order; the import
 * commands parse both, pass the shapes to the vehicle model, and then dispose and clear both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao;
using System.Collections.ObjectModel;
using Solribex.Framework.Aplicacao.Messaging;
using ComandoPulverizacaoEspecifico = Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using System.Collections.Specialized;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mathematics.Model.Geographic;
using PlaneAngle = Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using System.Threading;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;
using Solribex.Maquina.Controladores.Mensagens;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TransistorVeiculoGuia;

/// <summary>
/// Input is the list of (TypeOfCommand, ICommand) pairs that OnRunStarting runs or adopts; the
/// output type is Void.
/// </summary>
public class ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia :
	PresentationModelBase<Collection<Tuple<
		Utils.TypeOfCommand,
		ICommand>>, Void>
{
	private readonly NavigationController navigationController;

	private readonly MessageDialog messageDialog;

	private readonly OpenFileDialog openFileDialog;

	private readonly Factory<PresenterBase<
		TelasGeraisDeConfiguracao
			.ModeloApresentacaoConfiguracaoTanque,
		Tuple<
			IdentidadeTipoControlador,
			float>, Void>> fabricaApresentacaoConfiguracaoTanque;

	private readonly Factory<PresenterBase<
		TelasGeraisDeConfiguracao
			.ModeloApresentacaoListaDeAlarmes,
		IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes;

	private readonly Factory<PresenterBase<
		ModeloApresentacaoSimularVelocidade,
		IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho;

	private readonly Factory<PresenterBase<
		ModeloApresentacaoTesteDeCalibracao,
		IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao;

	/// <summary>
	/// Name and open stream of the last picked .shp file, null until a pick returns one. This class
	/// owns the stream: it is disposed when a new pick replaces it and after every import attempt.
	/// </summary>
	private Tuple<string, Stream> shpFile;

	/// <summary>
	/// Same as shpFile, for the .dbf side of the pair; both must be set before any import can
	/// proceed.
	/// </summary>
	private Tuple<string, Stream> dbfFile;

	public ModeloApresentacaoSprayerNavegacaoTransistorVeiculoGuia(
		Bus bus,
		MessageDialog messageDialog,
		NavigationController navigationController,
		OpenFileDialog openFileDialog,
		SynchronizationContext synchronizationContext,
		ModeloAplicacaoControladorPulverizacaoTransistor modeloAplicacaoControladorPulverizacaoTransistor,
		ModeloAplicacaoControladorVeiculoGuia modeloAplicacaoControladorVeiculoGuia,
		MonitorDispositivos monitorDispositivos,
		Factory<PresenterBase<
			TelasGeraisDeConfiguracao
				.ModeloApresentacaoConfiguracaoTanque,
			Tuple<
				IdentidadeTipoControlador,
				float>, Void>> fabricaApresentacaoConfiguracaoTanque,
		Factory<PresenterBase<
			TelasGeraisDeConfiguracao
				.ModeloApresentacaoListaDeAlarmes,
			IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes,
		Factory<PresenterBase<
			ModeloApresentacaoTesteDeCalibracao,
			IdentidadeTipoControlador, Void>> fabricaApresentacaoTesteDeCalibracao,
		Factory<PresenterBase<
			ModeloApresentacaoSimularVelocidade,
			IdentidadeTipoControlador, Void>> fabricaApresentacaoSimularTrabalho)
	{
		this.Bus = bus;
		this.messageDialog = messageDialog;
		this.navigationController = navigationController;
		this.openFileDialog = openFileDialog;
		this.SynchronizationContext = synchronizationContext;
		this.ModeloAplicacaoControladorPulverizacaoTransistor = modeloAplicacaoControladorPulverizacaoTransistor;
		this.ModeloAplicacaoControladorVeiculoGuia = modeloAplicacaoControladorVeiculoGuia;
		// Every handler is wrapped in a SynchronizedCommand, so the view only sees ICommand
		// instances and never calls these private methods directly.
		this.ComandoCarregarShp = new SynchronizedCommand(FuncaoCarregarShp);
		this.ComandoCarregarDbf = new SynchronizedCommand(FuncaoCarregarDbf);
		this.ComandoCarregarBordaduraImportada = new SynchronizedCommand(FuncaoCarregarBordaduraImportada);
		this.ComandoCarregarLinhasImportadas = new SynchronizedCommand(FuncaoCarregarLinhasImportadas);
		this.ComandoListaAlarmes = new SynchronizedCommand(FuncaoListaAlarmes);
		this.ComandoConfiguracaoTanque = new SynchronizedCommand(FuncaoConfiguracaoTanque);
		this.ComandoTesteCalibrar = new SynchronizedCommand(FuncaoTesteCalibracao);
		this.ComandoSimularTrabalho = new SynchronizedCommand(FuncaoSimularTrabalho);
		// Closes this screen by popping this presenter off the navigation stack.
		this.ComandoSair = new SynchronizedCommand(() => navigationController.PopAsync(this));
		this.ComandoAlterarComando = new SynchronizedCommand(TaskAlterarComando);

		this.MonitorDispositivos = monitorDispositivos;
		this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
		this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
		this.fabricaApresentacaoTesteDeCalibracao = fabricaApresentacaoTesteDeCalibracao;
		this.fabricaApresentacaoSimularTrabalho = fabricaApresentacaoSimularTrabalho;

		// One controller-type identity per application type. The tank, calibration and simulation
		// screens look up the spraying entry from this array.
		this.identidadesTiposControlador = new IdentidadeTipoControlador[]
		{
			new IdentidadeTipoControlador(
				Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao,
				0x00000002),
			new IdentidadeTipoControlador(
				Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Veiculo,
				0x00000001),
		};
	}

	/// <summary>
	/// The three legend fields are created once per screen model, and every non-vehicle device item
	/// in the collection handler is given these same instances.
	/// </summary>
	private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaApontamentoAlarme =
		new Solribex.Mathematics.Model.Legends.LegendaFixa(
			Solribex.Mathematics.Model.Drawing.Colors.Red,
			new Solribex.Mathematics.Model.Drawing.Paint(1f,Solribex.Mathematics.Model.Drawing.Colors.Red,true));

	private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaApontamentoAlarmeResumida =
		new Solribex.Mathematics.Model.Legends.LegendaCustomColorStrategy(
			new[]
			{
				Solribex.Mathematics.Model.Drawing.Colors.Red,
				Solribex.Mathematics.Model.Drawing.Colors.Yellow,
				Solribex.Mathematics.Model.Drawing.Colors.Green,
				Solribex.Mathematics.Model.Drawing.Colors.Blue
			},
			0.0f,
			3.0f,
			1f,
			true);

	private readonly Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaContinua =
		new Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils.LegendaAscendingCustomStrategySprayer(
			new Solribex.Mathematics.Model.Drawing.Color(150,0,255,0),
			new Solribex.Mathematics.Model.Drawing.Color(150,255,0,0),
			0,
			10,
			0,
			4,
			true);

	/// <summary>
	/// The field initializer runs before the constructor body, so this empty array is always
	/// replaced by the two entries built in the constructor.
	/// </summary>
	Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[]
		identidadesTiposControlador = [];

	public Bus Bus { get; }

	private bool menuEnabled = true;
	/// <summary>
	/// Like the other setters here, this raises PropertyChanged only when the value actually
	/// changes, so repeated assignments of the same value do not refresh bindings.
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

	private float litrosMinutos = 0.0f;
	/// <summary>
	/// Sent to the spraying controller as the theoretical dose by TaskAlterarComando.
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
	public SynchronizationContext SynchronizationContext { get; }

	public ModeloAplicacaoControladorPulverizacaoTransistor ModeloAplicacaoControladorPulverizacaoTransistor { get; }
	public ModeloAplicacaoControladorVeiculoGuia ModeloAplicacaoControladorVeiculoGuia { get; }
	public MonitorDispositivos MonitorDispositivos { get; }

	private bool statusPulvGuia;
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

	private string nomeShpFile = string.Empty;
	public string NomeShpFile
	{
		get => nomeShpFile;
		set
		{
			// Ordinal comparison, so a file name that differs from the current one only in letter
			// case still counts as a change.
			if (string.Equals(nomeShpFile, value, StringComparison.Ordinal)) return;
			nomeShpFile = value;
			OnPropertyChanged(nameof(NomeShpFile));
		}
	}

	private string nomeDbfFile = string.Empty;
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

	private bool carregarShapeImportadoBoolean = false;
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

	private ICommand comandoCarregarShp;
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

	private ICommand comandoCarregarDbf;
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

	private ICommand comandoCarregarBordaduraImportada;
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

	private ICommand comandoCarregarLinhasImportadas;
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

	private ICommand comandoAlterarStatus;
	/// <summary>
	/// Not created in the constructor. It is taken from the AlterarStatus entry of the
	/// OnRunStarting input and stays null when the input has no such entry; the two properties
	/// below are filled the same way.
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


	private ICommand? comandoAlterarCorteSecao;
	public ICommand ComandoAlterarCorteSecao
	{
		get => comandoAlterarCorteSecao;
		set
		{
			if (Equals(comandoAlterarCorteSecao, value))
				return;
			comandoAlterarCorteSecao = value;
			OnPropertyChanged(nameof(ComandoAlterarCorteSecao));
		}
	}

	private ICommand comandoAlteraStatusSecao;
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

	private ICommand comandoSimularTrabalho;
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
	/// True only when both controllers exist and both report Status true; a missing controller or
	/// status on either side gives false.
	/// </summary>
	public bool StatusControladores
	{
		get =>
				ModeloAplicacaoControladorVeiculoGuia.Controlador !=null &&
				ModeloAplicacaoControladorVeiculoGuia.Controlador.StatusControlador?.Status == true &&
				ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.Status == true;
	}

	/// <summary>
	/// Same rule as StatusControladores, applied to the CorteSecao flag of both controllers.
	/// </summary>
	public bool StatusCorteSecao
	{
		get =>
			ModeloAplicacaoControladorVeiculoGuia.Controlador != null &&
			ModeloAplicacaoControladorVeiculoGuia.Controlador.StatusControlador?.CorteSecao == true &&
			ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.CorteSecao == true;
	}

	/// <summary>
	/// Recomputed on every read, and no PropertyChanged is raised for it, so a binding sees a new
	/// value only when it reads the property again.
	/// </summary>
	public bool CheckIfTerminarCurva => CheckTerminarCurva();

	private InformacaoShapePoligono? informacaoShapePoligono;
	public InformacaoShapePoligono? InformacaoShapePoligono
	{
		get => informacaoShapePoligono;
		private set
		{
			if (Equals(informacaoShapePoligono, value)) return;
			informacaoShapePoligono = value;
			OnPropertyChanged(nameof(InformacaoShapePoligono));
		}
	}

	private ICommand comandoSair;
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

	private Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.IdentidadeTrabalho identidadeTrabalho;
	public Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.IdentidadeTrabalho IdentidadeTrabalho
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
	/// Subscribes before processing the input, so device items added while the Inicializar commands
	/// run are still tagged by the handler.
	/// </summary>
	protected override Task OnRunStarting(Collection<Tuple<TypeOfCommand, ICommand>> input)
	{
		MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;

		// Entries are handled in list order. A later AlterarStatus, AlterarCorteSecao or
		// AlterarStatusSecao entry overwrites an earlier one of the same kind, and unknown kinds
		// are ignored.
		foreach (var item in input)
		{
			switch (item.Item1)
			{
				case TypeOfCommand.Inicializar:
					// Inicializar commands run immediately with a null parameter and are not
					// stored.
					item.Item2.Execute(null);
					break;

				case TypeOfCommand.AlterarStatus:
					ComandoAlterarStatus = item.Item2;
					break;

				case TypeOfCommand.AlterarCorteSecao:
					ComandoAlterarCorteSecao = item.Item2;
					break;

				case TypeOfCommand.AlterarStatusSecao:
					ComandoAlteraStatusSecao = item.Item2;
					break;

				default:
					break;
			}
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Removes the subscription made in OnRunStarting. Without this, the monitor's collection would
	/// keep a reference to this model and keep calling its handler after the screen closes.
	/// </summary>
	protected override Task OnRunFinishing()
	{
		base.OnRunFinishing();
		MonitorDispositivos.
			MonitorDispositivosTrabalhandoPorAplicacao.
			DispositivosTrabalhandoPorAplicacao.
				CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
		return Task.CompletedTask;
	}

	/// <summary>
	/// Sends LitrosMinutos as the theoretical dose to the spraying controller's device over the
	/// Bus, and does nothing if there is no spraying controller.
	/// </summary>
	private async Task TaskAlterarComando()
	{
		if (ModeloAplicacaoControladorPulverizacaoTransistor.Controlador == null) return;

		Maquina.Controladores.Mensagens.Controladores.AvisosControlador aviso =
			await Bus.Send(
				new ComandoPulverizacaoEspecifico.ComandoSetDoseTeorica(
					ModeloAplicacaoControladorPulverizacaoTransistor.Controlador.Identidade
						.IdentidadeDispositivo,	ModeloAplicacaoControladorPulverizacaoTransistor.Controlador.Identidade,
						LitrosMinutos));

		// Any reply other than Nenhum is shown to the user as the error text followed by the
		// warning's name.
		if (aviso != Maquina.Controladores.Mensagens.Controladores.AvisosControlador.Nenhum)
		{
			await messageDialog.ShowAsync(
				PulvAplicativo.NavegacaoErroAoEnviarComando +
				aviso.ToString());

		}
	}

	private bool CheckTerminarCurva()
	{
		// With no vehicle controller or status nothing can be measured, so the curve is treated as
		// not ready to finish.
		if (ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador == null) return false;

		// Builds a UTM frame from the vehicle's current position, and PontoA is then converted
		// into that frame.
		UtmZoneRelative zonaUtmVeiculo =
				new UtmZoneRelative(
					this.ModeloAplicacaoControladorVeiculoGuia
						.Controlador
						.StatusControlador
						.Posicao);

		// PontoA's distance from the frame origin, taken after ToMetrePoint.
		var distancia = zonaUtmVeiculo.ConvertGeoToUtm(ModeloAplicacaoControladorVeiculoGuia.PontoA)
			.ToMetrePoint()
			.Distance(Point2D.Zero);

		// Strictly greater than 10: a distance of 12.5 gives true, while exactly 10 gives false.
		return distancia > 10;
	}

	void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(
		object sender,
		NotifyCollectionChangedEventArgs e)
	{
		// Remove and Reset events carry no NewItems and end here, so only the Add and Replace case
		// below does any work.
		if (e.NewItems == null || e.NewItems.Count == 0)
			return;

		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Replace:
				foreach (
					Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao.
					DispositivoTrabalhandoPorAplicacao item
					in e.NewItems)
				{
					// Vehicle items are just hidden. Every other item gets the shared alarm
					// legends with both alarm layers hidden, and continuous telemetry set to show
					// the ErroDosePorcentagem sensor with section legend on.
					if (item.Identidade.IdentidadeTipoAplicacao ==
						Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Veiculo)
					{
						item.Visivel = false;
					}
					else
					{
						item.ColecaoApontamentoAlarme.Legenda = legendaTelemetriaApontamentoAlarme;
						item.ColecaoApontamentoAlarme.Visivel = false;
						item.ColecaoApontamentoAlarmeResumido.Legenda = legendaTelemetriaApontamentoAlarmeResumida;
						item.ColecaoApontamentoAlarmeResumido.Visivel = false;
						item.ColecaoTelemetriaContinua.LegendaSecao = true;
						item.ColecaoTelemetriaContinua.IdentidadeSensor =
							Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores.
							FabricaIdentidadeSensorPulverizacao.ErroDosePorcentagem;
						item.ColecaoTelemetriaContinua.Legenda = legendaTelemetriaContinua;
					}
				}
				break;

			case NotifyCollectionChangedAction.Remove: break;
			case NotifyCollectionChangedAction.Move: break;
			case NotifyCollectionChangedAction.Reset: break;
		}
	}

	private async Task FuncaoCarregarShp()
	{
		// Cleared first so import stays disabled until the new pair passes CheckIfFileCanBeLoaded
		// again.
		CarregarShapeImportadoBoolean = false;
		string extension = "shp";
		// On Android the picker is opened without an extension filter, so the name check in
		// CheckIfFileCanBeLoaded is the only guard against a wrong file type.
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
		{
			extension = "*";
		}
		var file = await openFileDialog.OpenAsync(false,	[extension]);
		// Only the first returned file is used. If the dialog returns nothing, the previous pick
		// and its stream are kept.
		foreach (var item in file)
		{
			// The previous stream is disposed before being replaced, so repeated picks don't leave
			// streams open.
			shpFile?.Item2.Dispose();
			shpFile = new Tuple<string,Stream>(item.Key, item.Value);
			break;
		}
		if (shpFile != null)
		{
			NomeShpFile = shpFile.Item1;
		}
		// Validation runs only once both halves are present, so the files can be picked in either
		// order.
		if (shpFile != null && dbfFile != null)
		{
			CheckIfFileCanBeLoaded();
		}
	}
	private async Task FuncaoCarregarDbf()
	{
		CarregarShapeImportadoBoolean = false;
		string extension = "dbf";
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Android")))
		{
			extension = "*";
		}
		var file = await openFileDialog.OpenAsync(false,	[extension]);
		foreach (var item in file)
		{
			// Disposes the old .dbf stream before replacing it, as FuncaoCarregarShp does for the
			// .shp stream.
			dbfFile?.Item2.Dispose();
			dbfFile = new Tuple<string,Stream>(item.Key, item.Value);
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
	/// Sets the import flag only for a matching base name with exact lowercase extensions. For
	/// example, "talhao.shp" and "talhao.dbf" split into ["talhao","shp"] and ["talhao","dbf"] and
	/// pass, while "talhao.SHP" or "a.b.shp" (second part "b") fail and leave the flag false.
	/// </summary>
	private void CheckIfFileCanBeLoaded()
	{
		if (shpFile == null || dbfFile == null)
		{
			return;
		}
		var nameShp = shpFile.Item1.Split('.');
		var nameDbf = dbfFile.Item1.Split('.');

		if (nameShp.Length < 2 || nameDbf.Length < 2)
			return;
		if (nameShp[0] != nameDbf[0] || nameShp[1] != "shp" || nameDbf[1] != "dbf")
			return;
		CarregarShapeImportadoBoolean = true;
	}

	/// <summary>
	/// Imports a boundary from the picked pair and returns silently, keeping both files, when the
	/// pair is missing or fails the same name check used by CheckIfFileCanBeLoaded.
	/// </summary>
	private void FuncaoCarregarBordaduraImportada()
	{
		if (shpFile == null || dbfFile == null)
			return;

		var nameShp = shpFile.Item1.Split('.');
		var nameDbf = dbfFile.Item1.Split('.');

		if (nameShp.Length < 2 || nameDbf.Length < 2)
			return;
		if (nameShp[0] != nameDbf[0] || nameShp[1] != "shp" || nameDbf[1] != "dbf")
			return;

		var shapeMap = ShapefileParser
			.ReadShapeFile(
				shpFile.Item2,
				dbfFile.Item2);

		List<PolygonShape> poligonos = shapeMap.Shapes.OfType<PolygonShape>().ToList();
		// The file must hold exactly one polygon shape; zero or several shapes show the
		// not-a-polygon error instead.
		if (poligonos.Count == 1)
		{
			// Every ring of the shape becomes a GeoPolygon2D. Each point's Y is passed as the
			// first angle of Position2D and X as the second, both read as degrees.
			GeoPolygon2D[] poligono =
				poligonos.SelectMany(
							p => p.Polygons.Select(x =>
								new GeoPolygon2D(
									x.PolyLine2D.Points
										.Select(point =>
												new Position2D(
													new PlaneAngle.ArcDegree(point.Y),
													new PlaneAngle.ArcDegree(point.X))
										).ToArray()
								)
							)
						).ToArray();

			// Only the first ring is sent to the vehicle model as the boundary; any further rings
			// are discarded.
			ModeloAplicacaoControladorVeiculoGuia.ComandoImportarBordadura.Execute(poligono[0]);
			CarregarShapeImportadoBoolean = false;
		}
		else
		{
			messageDialog.ShowAsync(
				PulvAplicativo.ArquivoSelecionadoNaoEhPoligono,
				PulvAplicativo.Erro);
		}
		// Both streams are closed, and they and the names cleared, on success and on error alike,
		// so every import needs a fresh pair of picks.
		shpFile.Item2.Dispose();
		dbfFile.Item2.Dispose();
		shpFile = null;
		dbfFile = null;
		NomeShpFile = string.Empty;
		NomeDbfFile = string.Empty;
	}

	/// <summary>
	/// Imports guidance lines. It applies the same presence and name checks as the boundary import
	/// and likewise returns early, keeping the files, when they fail.
	/// </summary>
	private void FuncaoCarregarLinhasImportadas()
	{
		if (shpFile == null || dbfFile == null)
		{
			return;
		}
		var nameShp = shpFile.Item1.Split('.');
		var nameDbf = dbfFile.Item1.Split('.');

		if (nameShp.Length < 2 || nameDbf.Length < 2)
			return;
		if (nameShp[0] != nameDbf[0] || nameShp[1] != "shp" || nameDbf[1] != "dbf")
			return;
		var shapeMap = ShapefileParser.ReadShapeFile(
			shpFile.Item2,
			dbfFile.Item2);
		List<PolyLineShape> polylines = shapeMap.Shapes.OfType<PolyLineShape>().ToList();
		// Accepts any number of polyline shapes. All parts of all shapes are flattened into one
		// array, with Y and X passed into Position2D in the same order as for the boundary.
		if (polylines.Count > 0)
		{
			GeoPolyLine2D[] listaLinhas =
				polylines.SelectMany(
						x => x.PolyLines.Select(y =>
							new GeoPolyLine2D(
								y.Points
									.Select(point =>
											new Position2D(
												new PlaneAngle.ArcDegree(point.Y),
												new PlaneAngle.ArcDegree(point.X))
									).ToArray()
							)
						)
					).ToArray();
			ModeloAplicacaoControladorVeiculoGuia.ComandoImportarLinhas.Execute(listaLinhas);
			CarregarShapeImportadoBoolean = false;
		}
		else
		{
			messageDialog.ShowAsync(
				PulvAplicativo.ArquivoSelecionadoNaoSaoLinhas,
				PulvAplicativo.Erro);
		}

		// As in the boundary import, the streams and names are cleared whether or not lines were
		// found.
		shpFile.Item2.Dispose();
		dbfFile.Item2.Dispose();
		shpFile = null;
		dbfFile = null;
		NomeShpFile = string.Empty;
		NomeDbfFile = string.Empty;

	}

	/// <summary>
	/// Opens the alarm list for the job currently selected in the vehicle model.
	/// </summary>
	private async Task FuncaoListaAlarmes()
	{
		await navigationController.PushAsync<
				TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes,
				IdentidadeTrabalho>(
					this.fabricaApresentacaoListaDeAlarmes.Create(),
				ModeloAplicacaoControladorVeiculoGuia.TrabalhoSelecionado.Identidade);

	}

	private async Task FuncaoConfiguracaoTanque()
	{
		// If spraying is running, its status command is executed before the tank screen opens.
		if (this.ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.Status == true)
		{
			this.ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
		}
		// First throws if no entry in identidadesTiposControlador matches the spraying type. The
		// tank amount is passed along, with 0 when the indicator has no value.
		await navigationController.PushAsync<
			TelasGeraisDeConfiguracao.ModeloApresentacaoConfiguracaoTanque,
			Tuple<IdentidadeTipoControlador, float>>(
			this.fabricaApresentacaoConfiguracaoTanque.Create(),
			new Tuple<IdentidadeTipoControlador, float>(
				this.identidadesTiposControlador
					.Where(x =>
						x.IdentidadeTipoAplicacao ==
						Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase
							.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao)
					.First(),
				this.ModeloAplicacaoControladorPulverizacaoTransistor.IndicadoresParaTela.QuantidadedeAbastecimento ?? 0));
	}
	private async Task FuncaoTesteCalibracao()
	{
		// Same pre-step as the tank screen: a running sprayer gets its status command executed
		// first.
		if (this.ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.Status == true)
		{
			this.ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
		}
		await navigationController.PushAsync<
			Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao.ModeloApresentacaoTesteDeCalibracao,
			IdentidadeTipoControlador>(
				this.fabricaApresentacaoTesteDeCalibracao.Create(),
				this.identidadesTiposControlador
					.FirstOrDefault(x =>
						x.IdentidadeTipoAplicacao
						== Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.
							IdentidadeTipoAplicacao.Pulverizacao,
					new IdentidadeTipoControlador()));
	}

	private async Task FuncaoSimularTrabalho()
	{
		// Both status commands run only when both controllers report Status true, and that branch
		// opens the simulation screen itself.
		if (this.ModeloAplicacaoControladorPulverizacaoTransistor.Controlador?.StatusControlador?.Status == true &&
			this.ModeloAplicacaoControladorVeiculoGuia.Controlador?.StatusControlador?.Status == true)
		{
			this.ModeloAplicacaoControladorPulverizacaoTransistor.ComandoAlterarStatus.Execute(null);
			this.ModeloAplicacaoControladorVeiculoGuia.ComandoAlterarStatus.Execute(null);

			await navigationController.PushAsync<
				Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao.ModeloApresentacaoSimularVelocidade,
				IdentidadeTipoControlador>(
				this.fabricaApresentacaoSimularTrabalho.Create(),
				this.identidadesTiposControlador
					.FirstOrDefault(x =>
						x.IdentidadeTipoAplicacao ==
						Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.
							IdentidadeTipoAplicacao.Pulverizacao,
						new IdentidadeTipoControlador()));
			// Returning here keeps the screen from being pushed a second time by the code below.
			return;

		}
		// Reached when either controller is missing or not running. It opens the same screen
		// without running any status command, and uses First, which throws if no spraying entry
		// matches.
		await navigationController.PushAsync<
			Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao.ModeloApresentacaoSimularVelocidade,
			IdentidadeTipoControlador>(
			this.fabricaApresentacaoSimularTrabalho.Create(),
			this.identidadesTiposControlador
				.Where(x =>
					x.IdentidadeTipoAplicacao ==
					Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao
						.FabricaIdentidadeTipoAplicacao.Pulverizacao)
				.First());

	}

}
