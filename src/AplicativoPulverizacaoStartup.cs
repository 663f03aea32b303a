/*
 * Starts the spraying application by building its first screen's presenter through an injected
 * factory and pushing it onto the navigation stack.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer;

public class AplicativoPulverizacaoStartup(NavigationController navigationController,
    Factory<PresenterBase<ModeloApresentacaoPulvCultureInfo, Void, Void>> 
    fabricaApresentacaoPulvCultureInfo) : AplicativoPulverizacao
{
    public Task Iniciar(CancellationToken cancellationToken)
    {
        // Each call creates a new presenter, and the navigation task is returned as is, so the
        // caller awaits the push itself.
        return navigationController.PushAsync<ModeloApresentacaoPulvCultureInfo>(fabricaApresentacaoPulvCultureInfo.Create());
    }
}
