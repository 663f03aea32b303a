/*
 * Presentation model for a tank screen. It takes a controller-type identity and the current litres
 * as input. OnRunStarting fetches the device session over the bus and loads, or initializes, the
 * spraying controlling-device record. From that record it reads the tank capacity and alarm
 * percentage and derives a litre threshold. AbastecerTanque then sends a ComandoAbastecerTanque
 * built from the stored session and controller-type identity, so it depends on OnRunStarting
 * having set them. The back command and the session-error path both pop this model from the
 * navigation stack.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Presentation.View.UseCase;
using Solribex.Presentation.View;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao
{
    /// <summary>
    /// Input Item1 is the controller-type identity and Item2 the litres currently in the tank; the
    /// model produces no output value.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoTanque : PresentationModelBase<System.Tuple<IdentidadeTipoControlador, float>, Void> 
    {
        private readonly Bus bus;
        readonly NavigationController navigationController;
        readonly MessageDialog messageDialog;
        /// <summary>
        /// Stays null until OnRunStarting obtains a session; AbastecerTanque checks it before
        /// sending anything.
        /// </summary>
        private SessaoDoDispositivo sessaoDispositivo;

        public ModeloApresentacaoConfiguracaoTanque(Bus bus, MessageDialog messageDialog, NavigationController navigationController)
        {
            this.bus = bus;
            this.navigationController = navigationController;
            this.messageDialog = messageDialog;

            // The back command runs FuncaoVoltar, the same method the session-error path uses.
            ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            
            set
            {
                if (Equals(comandoVoltar, value))
                    return;

                comandoVoltar = value;
                
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        private ICommand? comandoVoltar;

        public float CapacidadeDoTanqueLitros
        {
            get => capacidadeDoTanqueLitros;
            set
            {
                if (capacidadeDoTanqueLitros == value) return;
                capacidadeDoTanqueLitros = value;
                OnPropertyChanged(nameof(CapacidadeDoTanqueLitros));
            }

        }
        private float capacidadeDoTanqueLitros;

        /// <summary>
        /// Null means no amount was entered, in which case AbastecerTanque uses the full capacity;
        /// it is cleared back to null after each send.
        /// </summary>
        public float? LitrosParaAdicionarNoTanque
        {
            get => litrosParaAdicionarNoTanque;
            set
            {
                if (Nullable.Equals(litrosParaAdicionarNoTanque, value))
                    return;

                litrosParaAdicionarNoTanque = value;

                OnPropertyChanged(nameof(LitrosParaAdicionarNoTanque));
            }
        }

        private float? litrosParaAdicionarNoTanque;
        /// <summary>
        /// Alarm threshold in litres, set at the end of OnRunStarting. It remains 0 if setup
        /// returns early, and BoolAlertar is then never true.
        /// </summary>
        private float nivelTanqueAlarme;

        public bool BoolAlertar
        {
            get => boolAlertar;
            private set
            {
                if (boolAlertar == value) return;
                boolAlertar = value;
                
                OnPropertyChanged(nameof(BoolAlertar));
            }
        }
        private bool boolAlertar;

        public float LitrosAtualNoTanque
        {
            get => litrosAtualNoTanque;
            set
            {
                if (litrosAtualNoTanque == value) return;
                litrosAtualNoTanque = value;
                
                OnPropertyChanged(nameof(LitrosAtualNoTanque));
            }
        }

        private float litrosAtualNoTanque;

        public async Task<AvisosControlador> AbastecerTanque()
        {
            // Without a session there is no device identity to address the command to.
            if (sessaoDispositivo == null)
            {
                return AvisosControlador.DefinicaoPendente;
            }

            // The chosen value becomes the new level rather than being added to it: with capacity
            // 200 and nothing entered, 200 is sent; with 50 entered, 50 is sent.
            var nivelDoTanque = LitrosParaAdicionarNoTanque.IsNull() ? CapacidadeDoTanqueLitros : LitrosParaAdicionarNoTanque.GetValueOrDefault();

            var result =  await bus
                .Send(new ComandoAbastecerTanque(sessaoDispositivo.Identidade.IdentidadeDispositivo,
                    new IdentidadeDispositivoControlando(sessaoDispositivo.Identidade.IdentidadeDispositivo, this.identidadeTipoControlador), nivelDoTanque)).WithSync();
            // Local state is updated from the value sent, not from the returned warning, which is
            // only passed back to the caller.
            LitrosAtualNoTanque = nivelDoTanque;
            LitrosParaAdicionarNoTanque = null;
            // With a threshold of 40, a level of 30 sets the alert and 50 clears it.
            BoolAlertar = LitrosAtualNoTanque < nivelTanqueAlarme;
            
            return result;
        }
        
        public async Task FuncaoVoltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }

        /// <summary>
        /// Default identity until OnRunStarting replaces it with the input's Item1.
        /// </summary>
        IdentidadeTipoControlador identidadeTipoControlador = new IdentidadeTipoControlador();

        protected override async Task OnRunStarting(Tuple<IdentidadeTipoControlador, float> input)
        {
            this.identidadeTipoControlador = input.Item1;
            // Set before any awaits, so the initial level is shown even if loading fails later.
            this.LitrosAtualNoTanque = input.Item2;
            var resultSessaoDispositivo = await bus.Send(new ObterSessaoDoDispositivo())
                    .WithSync();

            // If there is no session, the user sees an error message and the screen is popped; the
            // rest of setup is skipped.
            if (!resultSessaoDispositivo.TryGetValue(out sessaoDispositivo, out _))
            {
                await this.messageDialog.ShowAsync(PulvAplicativo.ModeloConfiguracaoTanqueErroObtendoSessaoDispositivo)
                    .WithSync();
                await this.FuncaoVoltar().WithSync();
                return;
            }
            
            // Valor is cast to the spraying controller type. The device identity is passed for
            // both identity parameters.
            var resultDispositivoControlando = await RepositorioDispositivoControlandoPulverizacao.Obter(bus, sessaoDispositivo.Identidade.IdentidadeDispositivo, sessaoDispositivo.Identidade.IdentidadeDispositivo,(IdentidadeTipoControladorPulverizacao)this.identidadeTipoControlador.Valor).WithSync();
            if(!resultDispositivoControlando.TryGetValue(out var dispositivoControlando, out _))
            {
                // When no controlling record exists, the applying-device record is first obtained
                // or initialized. The controlling record is then initialized with a 3-metre value.
                // A failure at either step returns silently, leaving capacity at 0 and the
                // threshold at 0.
                var resultDispositivoAplicando = await RepositorioDispositivoAplicandoPulverizacao.ObterOuInicializar(bus, sessaoDispositivo.Identidade.IdentidadeDispositivo, sessaoDispositivo.Identidade.IdentidadeDispositivo).WithSync();
                if(!resultDispositivoAplicando.TryGetValue(out _, out _))
                {
                    return;
                }

                resultDispositivoControlando = await RepositorioDispositivoControlandoPulverizacao.ObterOuInicializar(bus, sessaoDispositivo.Identidade.IdentidadeDispositivo, sessaoDispositivo.Identidade.IdentidadeDispositivo,(IdentidadeTipoControladorPulverizacao)this.identidadeTipoControlador.Valor, new Metre(3)).WithSync();
                if(!resultDispositivoControlando.TryGetValue(out dispositivoControlando, out _))
                {
                    return;
                }
            }

            // A null, zero or negative capacity falls back to 100 litres, because a null nullable
            // compared with > 0 is false.
            this.CapacidadeDoTanqueLitros = dispositivoControlando.Parametros.CapacidadeDoTanque >0 ? dispositivoControlando.Parametros.CapacidadeDoTanque.Value : 100;
            var nivelTanqueAlarmeEmPorcentagem = dispositivoControlando.Parametros.PorcentagemNivelDoTanqueAlarme> 0? dispositivoControlando.Parametros.PorcentagemNivelDoTanqueAlarme.Value :100;
            // Example: a capacity of 200 litres with 20 percent gives a threshold of 40 litres. A
            // missing percentage defaults to 100, so the threshold then equals the full capacity.
            nivelTanqueAlarme = CapacidadeDoTanqueLitros * nivelTanqueAlarmeEmPorcentagem/100;
            BoolAlertar = LitrosAtualNoTanque < nivelTanqueAlarme;
        }
    }
}
