// The host's part, and no more: registers the stand-ins, lets the container create the real
// screens, starts the plug-in and shows the screen on top as text. Each input line runs a command
// or method (`Nome`), sets a property (`Nome=valor`) or ends the run (`sair`).
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer;
using Solribex.Mapa.Mensagens;
using Solribex.Terminal;

var direto = args.Contains("--direto");
var indiceDados = Array.IndexOf(args, "--dados");
var armazem = new Armazem();
var contexto = new ContextoSincronizacao();
var host = new HostTerminal(contexto, armazem);
if (indiceDados >= 0)
    armazem.Carregar(File.ReadAllText(args[indiceDados + 1]));
host.MessageDialog.Mostrar = texto => Console.WriteLine($"  [mensagem] {texto}");
host.NavigationController.TopoAlterado += Vista.Suprir;
// The file dialog reads the path of the chosen file from the next input line.
host.Container.Resolver<Solribex.Presentation.View.OpenFileDialog>().Escolher = _ => Task.FromResult(Console.ReadLine()?.Trim());

Task inicio = Task.CompletedTask;
contexto.Executar(() => inicio = direto
    ? host.Container.Resolver<AplicativoSprayerStartup>().Iniciar(CancellationToken.None)
    : host.Container.Resolver<AplicativoPulverizacaoStartup>().Iniciar(CancellationToken.None));
Vista.Mostrar(host.NavigationController.Topo);

while (!inicio.IsCompleted && Console.ReadLine() is { } linha)
{
    linha = linha.Trim();
    if (linha.Length == 0 || linha.StartsWith('#'))
        continue;
    if (linha == "sair")
        break;
    Console.WriteLine($"> {linha}");
    var tela = host.NavigationController.Topo;
    try
    {
        contexto.Executar(() => Vista.Agir(tela, linha));
    }
    catch (Exception e)
    {
        Console.WriteLine($"  [erro] {e.GetBaseException().Message}");
    }
    Vista.Mostrar(host.NavigationController.Topo);
}
Console.WriteLine(inicio.IsCompleted ? "Fim: o aplicativo terminou." : "Fim.");

/// <summary>What a view does: supplies what views supply, shows a screen, forwards an input.</summary>
internal static class Vista
{
    /// <summary>Supplies what a view supplies to its model: the culture setter and the map renderer.</summary>
    public static void Suprir(object? tela)
    {
        foreach (var p in tela?.GetType().GetProperties() ?? [])
        {
            if (p.PropertyType == typeof(Action<CultureInfo>) && p.CanWrite && p.GetValue(tela) is null)
                p.SetValue(tela, (Action<CultureInfo>)(cultura =>
                {
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = cultura;
                    Console.WriteLine($"  [cultura] {cultura.Name}");
                }));
            if (p.PropertyType == typeof(IMapa3DLight) && p.CanWrite && p.GetValue(tela) is null)
                p.SetValue(tela, new Mapa3DLight());
        }
    }

    public static void Mostrar(object? tela)
    {
        if (tela is null)
        {
            Console.WriteLine("(nenhuma tela)");
            return;
        }
        Console.WriteLine($"== {tela.GetType().Name}");
        foreach (var p in tela.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
            Console.WriteLine($"   {p.Name} = {Texto(p.GetValue(tela))}");
    }

    public static void Agir(object? tela, string linha)
    {
        ArgumentNullException.ThrowIfNull(tela);
        var tipo = tela.GetType();
        var igual = linha.IndexOf('=');
        if (igual > 0)
        {
            var propriedade = tipo.GetProperty(linha[..igual].Trim()) ?? throw new InvalidOperationException($"sem propriedade {linha[..igual]}");
            propriedade.SetValue(tela, Converter(linha[(igual + 1)..].Trim(), propriedade.PropertyType));
            return;
        }
        if (tipo.GetProperty(linha)?.GetValue(tela) is ICommand comando)
            comando.Execute(null);
        else if (tipo.GetMethod(linha, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes) is { } metodo)
            metodo.Invoke(tela, null);
        else
            throw new InvalidOperationException($"sem comando {linha}");
    }

    private static object? Converter(string valor, Type tipo)
    {
        var alvo = Nullable.GetUnderlyingType(tipo) ?? tipo;
        if (valor is "" or "null")
            return null;
        return alvo.IsEnum ? Enum.Parse(alvo, valor) : Convert.ChangeType(valor, alvo, CultureInfo.InvariantCulture);
    }

    /// <summary>A value as text; an object that has no text of its own shows its properties, one level deep.</summary>
    private static string Texto(object? valor) => Texto(valor, 0);

    private static string Texto(object? valor, int nivel) => valor switch
    {
        null => "(nada)",
        string s => s,
        ICommand => "(comando)",
        Delegate => "(ação)",
        IEnumerable itens => "[" + string.Join(", ", itens.Cast<object?>().Select(i => Texto(i, nivel))) + "]",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ when valor.ToString() is { } texto && texto != valor.GetType().ToString() => texto,
        _ when nivel > 0 => valor.GetType().Name,
        _ => "{" + string.Join(", ", valor.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0).Select(p => $"{p.Name}={Texto(p.GetValue(valor), nivel + 1)}")) + "}",
    };
}
