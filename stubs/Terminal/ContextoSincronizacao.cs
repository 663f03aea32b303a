// Stand-in for the host terminal's UI thread: one synchronization context that the host pumps; not this project's code.
using System.Collections.Concurrent;

namespace Solribex.Terminal
{
    /// <summary>
    /// Runs what is posted to it only while it is pumped, on the pumping thread, as a UI loop does.
    /// </summary>
    public sealed class ContextoSincronizacao : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Acao, object? Estado)> fila = [];

        public override void Post(SendOrPostCallback d, object? state) => fila.Add((d, state));

        public override void Send(SendOrPostCallback d, object? state) => d(state);

        /// <summary>Runs the action, then everything posted, until nothing more arrives for a moment.</summary>
        public void Executar(Action acao)
        {
            Post(_ => acao(), null);
            Bombear();
        }

        public void Bombear()
        {
            var anterior = Current;
            SetSynchronizationContext(this);
            try
            {
                while (fila.TryTake(out var item, TimeSpan.FromMilliseconds(30)))
                    item.Acao(item.Estado);
            }
            finally
            {
                SetSynchronizationContext(anterior);
            }
        }
    }
}
