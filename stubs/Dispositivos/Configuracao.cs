// Stand-in for the host terminal's base of an application configuration screen; not this project's code.
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Void = Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Void;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos
{
    /// <summary>
    /// A configuration of controllers, started with the device session. Its commands act on all of
    /// its controllers at once and on the device monitor; the section commands take the section index.
    /// </summary>
    public abstract partial class ModeloApresentacaoConfiguracao : PresentationModelBase<SessaoDoDispositivo, Void>
    {
        private readonly ModeloAplicacaoControladorBase[] controladores;

        protected ModeloApresentacaoConfiguracao(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
            NavigationController navigationController, MonitorDispositivos monitorDispositivos,
            ModeloAplicacaoControladorBase? controlador1, ModeloAplicacaoControladorBase? controlador2,
            ModeloAplicacaoControladorBase? controlador3, ModeloAplicacaoControladorBase? controlador4)
        {
            Bus = bus;
            MessageDialog = messageDialog;
            SynchronizationContext = synchronizationContext;
            NavigationController = navigationController;
            MonitorDispositivos = monitorDispositivos;
            controladores = new[] { controlador1, controlador2, controlador3, controlador4 }.OfType<ModeloAplicacaoControladorBase>().ToArray();
            ComandoInicializar = new SynchronizedCommand(() =>
            {
                foreach (var c in controladores)
                    c.Inicializar(SessaoDoDispositivo!);
                MonitorDispositivos.Iniciar(controladores);
            });
            ComandoAlteraStatus = new SynchronizedCommand(() =>
            {
                var ligar = !controladores.All(c => c.Controlador?.StatusControlador.Status == true);
                foreach (var c in controladores)
                    c.DefinirStatus(ligar);
            });
            ComandoAlterarCorteSecao = new SynchronizedCommand(() =>
            {
                var ligar = !controladores.All(c => c.Controlador?.StatusControlador.CorteSecao == true);
                foreach (var c in controladores)
                    c.DefinirCorteSecao(ligar);
            });
            ComandoAlteraStatusSecao = new SynchronizedCommand(p => ParaCada(c => c.AlterarStatusSecao(Convert.ToInt32(p))));
            ComandoAlterarCorteSecaoSecao = new SynchronizedCommand(p => ParaCada(c => c.AlterarCorteSecaoSecao(Convert.ToInt32(p))));
            ComandoFinalizar = new SynchronizedCommand(() => ParaCada(c => c.Finalizar()));
        }

        public Bus Bus { get; }

        public MessageDialog MessageDialog { get; }

        public SynchronizationContext SynchronizationContext { get; }

        public NavigationController NavigationController { get; }

        public MonitorDispositivos MonitorDispositivos { get; }

        /// <summary>The session the configuration was started with.</summary>
        public SessaoDoDispositivo? SessaoDoDispositivo { get; private set; }

        /// <summary>Which configuration this screen is: the application and its configuration number.</summary>
        protected abstract IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo { get; }

        /// <summary>For the host: the configuration this screen declares.</summary>
        internal IdentidadeConfiguracaoAplicativo ConfiguracaoDeclarada => IdentidadeConfiguracaoAplicativo;

        public ICommand ComandoInicializar { get; }

        public ICommand ComandoAlteraStatus { get; }

        public ICommand ComandoAlterarCorteSecao { get; }

        public ICommand ComandoAlteraStatusSecao { get; }

        public ICommand ComandoAlterarCorteSecaoSecao { get; }

        public ICommand ComandoFinalizar { get; }

        protected override Task OnRunStarting(SessaoDoDispositivo input)
        {
            SessaoDoDispositivo = input;
            return Task.CompletedTask;
        }

        private Task ParaCada(Action<ModeloAplicacaoControladorBase> acao)
        {
            foreach (var c in controladores)
                acao(c);
            return Task.CompletedTask;
        }
    }
}
