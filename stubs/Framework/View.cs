// Stand-in for the host terminal's presentation framework; not this project's code.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Void = Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Void;

namespace Solribex.Presentation.View
{
    /// <summary>A screen's model: runs with an input, ends with an output through the navigation.</summary>
    public abstract class PresentationModelBase<TIn, TOut> : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual Task OnRunStarting(TIn input) => Task.CompletedTask;

        protected virtual Task OnRunFinishing() => Task.CompletedTask;

        internal Task Iniciar(TIn input) => OnRunStarting(input);

        internal Task Finalizar() => OnRunFinishing();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Pairs a screen's model with its (absent) view; the container builds the model.</summary>
    public class PresenterBase<TModel, TIn, TOut>(TModel model) where TModel : PresentationModelBase<TIn, TOut>
    {
        public TModel Model { get; } = model;
    }

    /// <summary>A stack of screens: a push runs the screen and completes with what its pop gives.</summary>
    public class NavigationController
    {
        private readonly List<(object Model, Func<object?, Task> Fim)> pilha = [];

        /// <summary>Raised after each push and pop, with the screen now on top.</summary>
        public event Action<object?>? TopoAlterado;

        public object? Topo => pilha.Count == 0 ? null : pilha[^1].Model;

        public Task PushAsync<TModel>(PresenterBase<TModel, Void, Void> presenter) where TModel : PresentationModelBase<Void, Void>
            => PushAsync<TModel, Void, Void>(presenter, default);

        public Task PushAsync<TModel, TIn>(PresenterBase<TModel, TIn, Void> presenter, TIn input) where TModel : PresentationModelBase<TIn, Void>
            => PushAsync<TModel, TIn, Void>(presenter, input);

        public async Task<TOut> PushAsync<TModel, TIn, TOut>(PresenterBase<TModel, TIn, TOut> presenter, TIn input) where TModel : PresentationModelBase<TIn, TOut>
        {
            var fim = new TaskCompletionSource<TOut>(TaskCreationOptions.RunContinuationsAsynchronously);
            var model = presenter.Model;
            pilha.Add((model, async resultado =>
            {
                await model.Finalizar();
                fim.TrySetResult(resultado is TOut r ? r : default!);
            }));
            TopoAlterado?.Invoke(Topo);
            await model.Iniciar(input);
            TopoAlterado?.Invoke(Topo);
            return await fim.Task;
        }

        public Task PopAsync(object model) => PopAsync<object?>(model, null);

        public async Task PopAsync<TOut>(object model, TOut result = default!)
        {
            var indice = pilha.FindLastIndex(x => ReferenceEquals(x.Model, model));
            if (indice < 0)
                return;
            var item = pilha[indice];
            pilha.RemoveAt(indice);
            await item.Fim(result);
            (model as IDisposable)?.Dispose();
            TopoAlterado?.Invoke(Topo);
        }
    }

    public enum EventLevel { Critical, Error, Warning, Informational, Verbose }

    public enum MessageDialogResult { None, OK, Cancel, Yes, No }

    /// <summary>Shows a message to the user; the host prints it through <see cref="Mostrar"/>.</summary>
    public class MessageDialog
    {
        public List<string> Mensagens { get; } = [];

        public Action<string>? Mostrar { get; set; }

        public Task<MessageDialogResult> ShowAsync(string message, string? caption = null, EventLevel level = EventLevel.Informational, MessageDialogResult buttons = MessageDialogResult.OK)
        {
            var texto = caption is null ? $"[{level}] {message}" : $"[{level}] {caption}: {message}";
            Mensagens.Add(texto);
            Mostrar?.Invoke(texto);
            return Task.FromResult(buttons);
        }
    }

    /// <summary>How a command behaves when run again while running; the stand-in runs each call.</summary>
    public enum SynchronizationBehavior
    {
        Synchronized, Asynchronous, CurrentContext, SwitchToSynchronizationContext, WaitUntilFinish,
        WaitForTheActionToFinish, SynchronizeWhenCanExecuteChanges, CancelRequest, Ignore
    }

    /// <summary>A command that runs an action or a task.</summary>
    public class SynchronizedCommand : ICommand
    {
        private readonly Func<object?, Task> acao;

        public SynchronizedCommand(Func<Task> action, SynchronizationBehavior synchronization = SynchronizationBehavior.Synchronized, bool attachToRunProperty = false)
            => acao = _ => action();

        public SynchronizedCommand(Func<object?, Task> action, SynchronizationBehavior synchronization = SynchronizationBehavior.Synchronized, bool attachToRunProperty = false)
            => acao = action;

        public SynchronizedCommand(Action action, SynchronizationBehavior synchronization = SynchronizationBehavior.Synchronized, bool attachToRunProperty = false)
            => acao = _ => { action(); return Task.CompletedTask; };

        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _ = acao(parameter);
    }

    public static class TaskSyncExtensions
    {
        /// <summary>Continues on the captured synchronization context.</summary>
        public static ConfiguredTaskAwaitable WithSync(this Task task) => task.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> task) => task.ConfigureAwait(true);

        /// <summary>Continues wherever the task completes.</summary>
        public static ConfiguredTaskAwaitable NoSync(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task) => task.ConfigureAwait(false);
    }
}

namespace Solribex.Presentation.View.UseCase
{
    /// <summary>Creates a new instance on each call, through the container.</summary>
    public class Factory<T>(Func<T> criar)
    {
        public T Create() => criar();
    }
}

namespace Solribex.Threading
{
    public static class ContextSwitcher
    {
        /// <summary>Continues the awaiting method on the given context.</summary>
        public static SynchronizationContextAwaiter SwitchTo(SynchronizationContext context) => new(context);
    }

    public readonly struct SynchronizationContextAwaiter(SynchronizationContext context) : INotifyCompletion
    {
        public SynchronizationContextAwaiter GetAwaiter() => this;

        public bool IsCompleted => context is null || SynchronizationContext.Current == context;

        public void OnCompleted(Action continuation) => context.Post(_ => continuation(), null);

        public void GetResult() { }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    /// <summary>No value: the input or output of a screen that takes or gives nothing.</summary>
    public readonly record struct Void;
}
