// Stand-in for the host terminal itself: the container with every stand-in, the bus and the store; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;

namespace Solribex.Terminal
{
    /// <summary>One part of the host's services: registers its handlers and shared objects.</summary>
    public interface IServicoTerminal
    {
        void Registrar(HostTerminal host);
    }

    /// <summary>
    /// The host as the plug-in sees it: a container serving the bus, the dialogs, the navigation and
    /// the synchronization context, with every <see cref="IServicoTerminal"/> of this assembly registered.
    /// </summary>
    public class HostTerminal
    {
        public HostTerminal(SynchronizationContext synchronizationContext, Armazem? armazem = null)
        {
            Container = new Container();
            Bus = Container.Registrar(new Bus());
            MessageDialog = Container.Registrar(new MessageDialog());
            NavigationController = Container.Registrar(new NavigationController());
            Container.Registrar(synchronizationContext);
            Armazem = Container.Registrar(armazem ?? new Armazem());
            Armazem.Bus = Bus;
            var servicos = typeof(HostTerminal).Assembly.GetTypes()
                .Where(t => typeof(IServicoTerminal).IsAssignableFrom(t) && t is { IsAbstract: false, IsInterface: false })
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var tipo in servicos)
                ((IServicoTerminal)Activator.CreateInstance(tipo)!).Registrar(this);
        }

        public Container Container { get; }

        public Bus Bus { get; }

        public MessageDialog MessageDialog { get; }

        public NavigationController NavigationController { get; }

        public Armazem Armazem { get; }
    }
}
