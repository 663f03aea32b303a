// Stand-in for the host terminal's configuration screens that the sprayer menus open; not this project's code.
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Terminal;
using System.Windows.Input;
using Void = Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Void;

namespace Solribex.Terminal
{
    /// <summary>A host screen with nothing to do here: it keeps what it was handed and goes back.</summary>
    public abstract class TelaHostMenu<TIn> : PresentationModelBase<TIn, Void>
    {
        protected TelaHostMenu(NavigationController navigationController)
            => ComandoVoltar = new SynchronizedCommand(() => navigationController.PopAsync(this));

        public TIn Entrada { get; private set; } = default!;

        public ICommand ComandoVoltar { get; }

        protected override Task OnRunStarting(TIn input)
        {
            Entrada = input;
            return Task.CompletedTask;
        }
    }
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Configuracao.Veiculo
{
    public class ModeloApresentacaoConfiguracaoVeiculoVeiculo(NavigationController n) : TelaHostMenu<Void>(n);

    public class ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo(NavigationController n) : TelaHostMenu<Void>(n);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores
{
    public class ModeloApresentacaoConfiguracaoSecao(NavigationController n) : TelaHostMenu<IdentidadeTipoControlador[]>(n);

    public class ModeloApresentacaoConfiguracaoDoOperador(NavigationController n) : TelaHostMenu<IdentidadeTipoControlador>(n);
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao
{
    public class ModeloApresentacaoConfiguracaoControladorFluxoIncremental(NavigationController n) : TelaHostMenu<IdentidadeTipoControlador>(n);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica
{
    public class ModeloApresentacaoInformacoesGps(NavigationController n) : TelaHostMenu<Void>(n);

    public class ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps(NavigationController n) : TelaHostMenu<Void>(n);
}
