/*
 * Presentation model for a GPS menu screen that exposes three bindable commands. Back pops this
 * screen from the navigation controller. One command pushes a new presenter from
 * fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps. The other pushes one from
 * fabricaApresentacaoConfiguracaoInformacoesGps, but only after a bus lookup finds a device
 * application whose parameters have a TipoAntena.
 */
namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus
{
	using Solribex.Framework.Aplicacao.Messaging;
	using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
	using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
	using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.Aplicativos;
	using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.DispositivoAplicativos;
	using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
	using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
	using Solribex.Presentation.View;
	using Solribex.Presentation.View.UseCase;
	using System.Threading.Tasks;
	using System.Windows.Input;

	public class ModeloApresentacaoTelaSelecaoMenuGps : PresentationModelBase<Void, Void>
	{
		/// <summary>
		/// Used only by the device lookup behind the GPS information command.
		/// </summary>
		private readonly Bus bus;
		private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps, Void, Void>>
			fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;
		private readonly Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>>
			fabricaApresentacaoConfiguracaoInformacoesGps;
		private readonly NavigationController navigationController;
		private ICommand comandoVoltar;
		private ICommand btnConfigDeslocamentoAntenaGps;
		private ICommand btnInformacaoDoGps;

		public ModeloApresentacaoTelaSelecaoMenuGps(
			Bus bus,
			NavigationController navigationController,
			Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps,
			Factory<PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps, Void, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps)
		{
			this.bus = bus;
			this.navigationController = navigationController;
			this.fabricaApresentacaoConfiguracaoInformacoesGps = fabricaApresentacaoConfiguracaoInformacoesGps;
			this.fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps = fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;

			// Commands are assigned through the property setters, so each assignment runs the
			// change-notification path.
			BtnConfigDeslocamentoAntenaGps = new SynchronizedCommand(this.FuncaoBtnConfigDeslocamentoAntenaGps);
			BtnInformacaoDoGps = new SynchronizedCommand(this.FuncaoBtnInformacaoGps);
			ComandoVoltar = new SynchronizedCommand(async () =>
			{
				await navigationController.PopAsync(this).WithSync();
			});
		}

		public ICommand ComandoVoltar
		{
			get => this.comandoVoltar;
			set
			{
				// Assigning the same command instance again returns early and raises no
				// PropertyChanged.
				if (object.Equals(this.comandoVoltar, value))
					return;
				this.comandoVoltar = value;
				this.OnPropertyChanged(nameof(this.ComandoVoltar));
			}
		}

		public ICommand BtnConfigDeslocamentoAntenaGps
		{ get => this.btnConfigDeslocamentoAntenaGps;
			set
			{
				if (object.Equals(this.btnConfigDeslocamentoAntenaGps, value))
					return;
				this.btnConfigDeslocamentoAntenaGps = value;
				this.OnPropertyChanged(nameof (BtnConfigDeslocamentoAntenaGps));
			}
		}


		public ICommand BtnInformacaoDoGps
		{
			get => this.btnInformacaoDoGps;
			set
			{
				if (object.Equals(this.btnInformacaoDoGps, value))
					return;
				this.btnInformacaoDoGps = value;
				this.OnPropertyChanged(nameof(BtnInformacaoDoGps));
			}
		}

		/// <summary>
		/// The screen takes no input and loads nothing when it starts, so starting completes at
		/// once.
		/// </summary>
		protected override Task OnRunStarting(Void input) => Task.CompletedTask;


		/// <summary>
		/// Create is called on every press, so each navigation pushes a fresh presenter instance.
		/// </summary>
		private void FuncaoBtnConfigDeslocamentoAntenaGps()
			=> this.navigationController.PushAsync(this.fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps.Create()).WithSync();
		
		/// <summary>
		/// Resolves the device application record, or returns null when no usable record is
		/// available.
		/// </summary>
		private async Task<DispositivoAplicativo<ParametrosAplicativoSolribex>> TaskObterDispositivoAplicativo()
		{
			var sessao = await this.bus.Send(new ObterSessaoDoDispositivo()).WithSync();
			// Both checks must pass: the session must have a value, and its warnings must be
			// exactly Nenhum. Any other warning falls through to the null return.
			if (sessao.TryGetValue(out var sessaoDispositivo, out var avisosSessaoDispositivo) && avisosSessaoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
			{
				// The session's device identity is passed for both identity arguments.
				var consultaDispAplicativo = await RepositorioDispositivoAplicativoSolribex.ObterOuInicializar(bus, sessaoDispositivo.Identidade.IdentidadeDispositivo, sessaoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

				// Warnings from the repository query are ignored whenever a value is present.
				if(consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisosDispositivoAplicativo))
				{
					return dispositivoAplicativo;
				}
			}
			return null;
		}

		private async Task FuncaoBtnInformacaoGps()
		{
			var dispAplicativo = await TaskObterDispositivoAplicativo().WithSync();

			// If the record is null or TipoAntena is null, the press does nothing and shows no
			// feedback.
			if (dispAplicativo?.Parametros.TipoAntena != null)
			{
				await this.navigationController.PushAsync(this.fabricaApresentacaoConfiguracaoInformacoesGps.Create()).WithSync();
			}
		}
	}
}
