// Stand-in for the host terminal's application screen base; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Void;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos
{
    /// <summary>
    /// An application's screen with six configuration slots: it loads the device session and opens
    /// the slot whose configuration screen declares the configuration number asked for.
    /// </summary>
    public abstract class ModeloApresentacaoAplicativo<T0, T1, T2, T3, T4, T5> : PresentationModelBase<Void, Void>
        where T0 : ModeloApresentacaoConfiguracao where T1 : ModeloApresentacaoConfiguracao where T2 : ModeloApresentacaoConfiguracao
        where T3 : ModeloApresentacaoConfiguracao where T4 : ModeloApresentacaoConfiguracao where T5 : ModeloApresentacaoConfiguracao
    {
        private readonly Func<(ModeloApresentacaoConfiguracao Modelo, Func<Task> Abrir)>[] slots;

        protected ModeloApresentacaoAplicativo(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController,
            Factory<PresenterBase<T0, SessaoDoDispositivo, Void>> fabrica0, Factory<PresenterBase<T1, SessaoDoDispositivo, Void>> fabrica1,
            Factory<PresenterBase<T2, SessaoDoDispositivo, Void>> fabrica2, Factory<PresenterBase<T3, SessaoDoDispositivo, Void>> fabrica3,
            Factory<PresenterBase<T4, SessaoDoDispositivo, Void>> fabrica4, Factory<PresenterBase<T5, SessaoDoDispositivo, Void>> fabrica5)
        {
            Bus = bus;
            MessageDialog = messageDialog;
            NavigationController = navigationController;
            slots = [Slot(fabrica0), Slot(fabrica1), Slot(fabrica2), Slot(fabrica3), Slot(fabrica4), Slot(fabrica5)];
        }

        public abstract IdentidadeAplicativo IdentidadeAplicativo { get; }

        public Bus Bus { get; }

        public MessageDialog MessageDialog { get; }

        public NavigationController NavigationController { get; }

        public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = null!;

        protected override async Task OnRunStarting(Void input)
        {
            if ((await Bus.Send(new ObterSessaoDoDispositivo()).WithSync()).TryGetValue(out var sessao, out _))
                SessaoDoDispositivo = sessao;
        }

        /// <summary>Opens the configuration screen that declares this configuration number, handing it the session.</summary>
        public async Task InicializarConfiguracao(ushort valor)
        {
            foreach (var slot in slots)
            {
                var (modelo, abrir) = slot();
                if (modelo.ConfiguracaoDeclarada.Valor == valor)
                {
                    await abrir().WithSync();
                    return;
                }
            }
        }

        /// <summary>Leaves this screen as the terminal's back button does.</summary>
        public Task VoltarComBackButtonPress() => NavigationController.PopAsync(this);

        private Func<(ModeloApresentacaoConfiguracao, Func<Task>)> Slot<T>(Factory<PresenterBase<T, SessaoDoDispositivo, Void>> fabrica) where T : ModeloApresentacaoConfiguracao
            => () =>
            {
                var presenter = fabrica.Create();
                return (presenter.Model, () => NavigationController.PushAsync(presenter, SessaoDoDispositivo));
            };
    }
}
