using System.Windows.Input;
using Solribex.Presentation.View;
using Solribex.Terminal;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

/// <summary>A host terminal on a pumped context, as the example runs it, for one test.</summary>
public sealed class Ambiente
{
    public ContextoSincronizacao Contexto { get; } = new();

    public HostTerminal Host { get; }

    public Armazem Armazem => Host.Armazem;

    public Ambiente() => Host = new HostTerminal(Contexto);

    public object? Topo => Host.NavigationController.Topo;

    public List<string> Mensagens => Host.MessageDialog.Mensagens;

    /// <summary>Pushes the screen that the container builds and runs it until it waits for the user.</summary>
    public TModel Abrir<TModel, TIn, TOut>(TIn input, out Task<TOut> resultado) where TModel : PresentationModelBase<TIn, TOut>
    {
        var presenter = Host.Container.Resolver<PresenterBase<TModel, TIn, TOut>>();
        Task<TOut> push = null!;
        Contexto.Executar(() => push = Host.NavigationController.PushAsync(presenter, input));
        resultado = push;
        return presenter.Model;
    }

    public TModel Abrir<TModel, TIn, TOut>(TIn input) where TModel : PresentationModelBase<TIn, TOut>
        => Abrir<TModel, TIn, TOut>(input, out _);

    /// <summary>Runs a command as a view would, and what it starts.</summary>
    public void Executar(ICommand comando) => Contexto.Executar(() => comando.Execute(null));

    public void Executar(Func<Task> acao) => Contexto.Executar(() => acao());
}
