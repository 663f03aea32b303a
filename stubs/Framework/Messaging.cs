// Stand-in for the host terminal's message bus; not this project's code.
using System.Collections.Concurrent;

namespace Solribex.Framework.Aplicacao.Messaging
{
    /// <summary>A query: answered with a value, or with the warnings that kept it from one.</summary>
    public interface IConsulta<T, TAvisos>;

    /// <summary>A command: answered with its warnings (the value 0 means none).</summary>
    public interface IComando<TAvisos>;

    public readonly struct Result<T, TAvisos>
    {
        private readonly T valor;
        private readonly TAvisos avisos;
        private readonly bool sucesso;

        private Result(T valor, TAvisos avisos, bool sucesso) => (this.valor, this.avisos, this.sucesso) = (valor, avisos, sucesso);

        public static Result<T, TAvisos> Sucesso(T valor) => new(valor, default!, true);

        public static Result<T, TAvisos> Falha(TAvisos avisos) => new(default!, avisos, false);

        public bool TryGetValue(out T value, out TAvisos avisos)
        {
            value = valor;
            avisos = this.avisos;
            return sucesso;
        }
    }

    /// <summary>Carries queries and commands to their handlers and events to their subscribers.</summary>
    public class Bus
    {
        private readonly ConcurrentDictionary<Type, Func<object, Task<object>>> handlers = new();
        private readonly ConcurrentDictionary<Type, List<Func<object, CancellationToken, Task>>> eventHandlers = new();

        public void Handle<TMensagem, TResposta>(Func<TMensagem, Task<TResposta>> handler)
            => handlers[typeof(TMensagem)] = async m => (await handler((TMensagem)m))!;

        public void Handle<TMensagem, TResposta>(Func<TMensagem, TResposta> handler)
            => Handle<TMensagem, TResposta>(m => Task.FromResult(handler(m)));

        public async Task<Result<T, TAvisos>> Send<T, TAvisos>(IConsulta<T, TAvisos> consulta)
            => (Result<T, TAvisos>)await Despachar(consulta);

        public async Task<TAvisos> Send<TAvisos>(IComando<TAvisos> comando)
            => (TAvisos)await Despachar(comando);

        private Task<object> Despachar(object mensagem)
            => handlers.TryGetValue(mensagem.GetType(), out var handler)
                ? handler(mensagem)
                : throw new InvalidOperationException($"No handler for {mensagem.GetType().Name}");

        public IDisposable RegisterEventHandler<TEvento>(Func<TEvento, CancellationToken, Task> handler)
        {
            Func<object, CancellationToken, Task> h = (e, c) => handler((TEvento)e, c);
            var lista = eventHandlers.GetOrAdd(typeof(TEvento), _ => []);
            lock (lista) lista.Add(h);
            return new Cancelamento(() => { lock (lista) lista.Remove(h); });
        }

        public async Task Publish<TEvento>(TEvento evento)
        {
            if (!eventHandlers.TryGetValue(typeof(TEvento), out var lista))
                return;
            Func<object, CancellationToken, Task>[] copia;
            lock (lista) copia = [.. lista];
            foreach (var h in copia)
                await h(evento!, CancellationToken.None);
        }

        private sealed class Cancelamento(Action acao) : IDisposable
        {
            public void Dispose() => acao();
        }
    }
}

namespace Solribex.Threading
{
    /// <summary>Disposes everything added to it, once.</summary>
    public class DisposableContainer : IDisposable
    {
        private readonly List<IDisposable> itens = [];

        public void Add(IDisposable item) => itens.Add(item);

        public void Dispose()
        {
            foreach (var item in itens)
                item.Dispose();
            itens.Clear();
        }
    }
}

namespace Solribex.Validation
{
    public static class Verify
    {
        public static void Operation(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }
    }
}

namespace Solribex
{
    public static class ObjectExtensions
    {
        public static bool IsNull<T>(this T? value) where T : struct => !value.HasValue;
    }
}
