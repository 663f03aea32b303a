/*
 * Builds a report for one job, given as the run's input. It asks the bus for the current device
 * session, then for that device's work sessions of the job under two application types, and adds
 * up each kind of indicator across the returned sessions. Spraying totals and vehicle totals live
 * in two indicator objects the screen binds to, and the vehicle times are then turned into three
 * percentage texts. The device session identity found along the way is kept in a field and reused
 * to look up the job's name, so the order is fixed: spraying, vehicle, percentages, then name. A
 * failed query shows an error dialog and ends that step early.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;

public partial class ModeloApresentacaoRelatorio : PresentationModelBase<IdentidadeTrabalho, Void>
{
    /// <summary>
    /// Message bus that carries every query this screen makes: the device session, the work
    /// sessions and the job.
    /// </summary>
    private readonly Bus bus;
    private readonly MessageDialog messageDialog;
    private readonly NavigationController navigationController;
    private readonly SynchronizationContext synchronizationContext;
    /// <summary>
    /// Set by each indicator method when its device session query succeeds; the vehicle method's
    /// value overwrites the spraying one's, and OnRunStarting reads it for the job name lookup.
    /// </summary>
    private IdentidadeSessaoDoDispositivo identidadeSessaoDoDispositivo;
    /// <summary>
    /// The job passed in as the run's input; both work session queries and the name lookup are
    /// scoped to it.
    /// </summary>
    private IdentidadeTrabalho identidadeTrabalho;

    #region [ Propriedades ]

    private ICommand comandoVoltar;

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            if (Equals(comandoVoltar, value))
                return;
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    /// <summary>
    /// The three percentage texts are filled only by GerarPorcentagem; their setters compare
    /// ordinally, so assigning the same text raises no change notification.
    /// </summary>
    private string trabalhadoPorcentagem = string.Empty;
    public string TrabalhadoPorcentagem
    {
        get => trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(trabalhadoPorcentagem, value, StringComparison.Ordinal))
                return;
            trabalhadoPorcentagem = value;
            OnPropertyChanged(nameof(TrabalhadoPorcentagem));
        }
    }

    private string emTransladoPorcentagem = string.Empty;

    public string EmTransladoPorcentagem
    {
        get => emTransladoPorcentagem;
        private set
        {
            if (string.Equals(emTransladoPorcentagem, value, StringComparison.Ordinal))
                return;
            emTransladoPorcentagem = value;
            OnPropertyChanged(nameof(EmTransladoPorcentagem));
        }
    }

    private string paradoPorcentagem = string.Empty;

    public string ParadoPorcentagem
    {
        get => paradoPorcentagem;
        private set
        {
            if (string.Equals(paradoPorcentagem, value, StringComparison.Ordinal))
                return;
            paradoPorcentagem = value;
            OnPropertyChanged(nameof(ParadoPorcentagem));
        }
    }

    private string nomeDoTrabalhoSelecionado = string.Empty;

    public string NomeDoTrabalhoSelecionado
    {
        get => nomeDoTrabalhoSelecionado;
        private set
        {
            if (string.Equals(nomeDoTrabalhoSelecionado, value, StringComparison.Ordinal))
                return;
            nomeDoTrabalhoSelecionado = value;
            OnPropertyChanged(nameof(NomeDoTrabalhoSelecionado));
        }
    }

    /// <summary>
    /// Running spraying totals, summed in place by SomaIndicadoresPulverizacao and replaced by a
    /// fresh object at each run start.
    /// </summary>
    private IndicadoresPulverizacao indicadoresPulverizacao = new();

    public IndicadoresPulverizacao IndicadoresPulverizacao
    {
        get => indicadoresPulverizacao;
        set
        {
            if (Equals(indicadoresPulverizacao, value))
                return;
            indicadoresPulverizacao = value;
            OnPropertyChanged(nameof(IndicadoresPulverizacao));
        }
    }

    /// <summary>
    /// Running vehicle totals, summed in place by SomaIndicadoresVeiculo; GerarPorcentagem reads
    /// its three times.
    /// </summary>
    private IndicadoresVeiculo indicadoresVeiculo = new();
    /// <summary>
    /// Number of sessions in the current run whose yield was not null, used as the divisor for the
    /// yield mean.
    /// </summary>
    private int countRendimento;

    public IndicadoresVeiculo IndicadoresVeiculo
    {
        get => indicadoresVeiculo;
        set
        {
            if (Equals(indicadoresVeiculo, value))
                return;
            indicadoresVeiculo = value;
            OnPropertyChanged(nameof(IndicadoresVeiculo));
        }
    }

    #endregion [ Fim do bloco de : Propriedades ]
    /// <summary>
    /// The back command pops this screen off the navigation stack when executed.
    /// </summary>
    public ModeloApresentacaoRelatorio(Bus bus, MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizationContext)
    {
        this.bus = bus;
        this.messageDialog = messageDialog;
        this.navigationController = navigationController;
        this.synchronizationContext = synchronizationContext;
        ComandoVoltar = new SynchronizedCommand
        (
            async () => await navigationController.PopAsync(this).WithSync(),
            SynchronizationBehavior.Asynchronous,
            true
        );
    }

    protected override async Task OnRunStarting(IdentidadeTrabalho input)
    {
        identidadeTrabalho = input;

        // Reset on every run so a reused screen does not carry a count or totals over from an
        // earlier run.
        countRendimento = 0;
        IndicadoresPulverizacao = new();
        IndicadoresVeiculo = new();
        TrabalhadoPorcentagem = EmTransladoPorcentagem = ParadoPorcentagem = string.Empty;

        // GerarPorcentagem reads the vehicle times, so it must follow the vehicle query; the
        // spraying query has to come first only because the name lookup below needs a stored
        // session identity.
        await FuncaoIndicadoresPulverizacao().WithSync();
        await FuncaoIndicadoresVeiculo().WithSync();
        GerarPorcentagem();

        // Uses the device session identity stored by the two indicator methods above, so this
        // query must stay after them. If both of them returned before storing it, there is no
        // device to ask and the name is left as it was.
        if (identidadeSessaoDoDispositivo == null)
            return;
        // On failure the warnings are discarded and no dialog is shown; the name is not reset at
        // run start, so it keeps its earlier value.
        Result<Trabalho, AvisosTrabalho> consultaTrabalho = await bus.Send(new ObterTrabalho(identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeTrabalho)).WithSync();

        if (consultaTrabalho.TryGetValue(out Trabalho trabalho, out AvisosTrabalho _))
        {
            NomeDoTrabalhoSelecionado = trabalho.Nome;
        }

    }

    /// <summary>
    /// Fetches the device session, then the job's spraying work sessions on that device, and folds
    /// each session's indicator list into IndicadoresPulverizacao. Either failed query shows the
    /// error text and returns with the totals untouched.
    /// </summary>
    private async Task FuncaoIndicadoresPulverizacao()
    {
        Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> consulta =
            await bus.Send(new ObterSessaoDoDispositivo()).WithSync();

        // TryGetValue yields either the session or its warnings; the warnings object is appended
        // to the resource text in its string form.
        if (!consulta.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisoSessaoDoDispositivo))
        {
            await messageDialog.ShowAsync
            (
                PulvAplicativo.ModeloApresentacaoRelatorioSessaoDispositivoNaoEncontrada + avisoSessaoDoDispositivo,
                default,
                EventLevel.Error
            ).WithSync();
            return;
        }

        identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;

        // Pairs the job with the spraying application type; the 0, 100 and false arguments are
        // passed as they stand, and only the items of the one page returned are summed.
        ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao =
            new
            (
                identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                new(identidadeTrabalho, Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Pulverizacao),
                0,
                100,
                false
            );

        Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho> consultaSessoesDeTrabalho =
            await bus.Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao).WithSync();

        if (!consultaSessoesDeTrabalho.TryGetValue(out PaginaResultado<SessaoDeTrabalho> sessaoTrabalho, out AvisosSessaoDeTrabalho avisoSessaoDeTrabalho))
        {
            await messageDialog.ShowAsync
            (
                PulvAplicativo.SessoesTrabalhoNaoEncontradas + avisoSessaoDeTrabalho,
                default,
                EventLevel.Error
            ).WithSync();
            return;
        }

        // Each session's raw indicator list is wrapped in a new IndicadoresPulverizacao before
        // being folded into the totals.
        foreach (SessaoDeTrabalho sessaoDeTrabalho in sessaoTrabalho.Itens)
        {
            SomaIndicadoresPulverizacao(new IndicadoresPulverizacao(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores));
        }
        // Turns the yield sum into a mean over the sessions that had a yield: yields 2, null and 4
        // give 6 / 2 = 3. When none had one, the sum is still null and the division leaves it
        // null.
        IndicadoresPulverizacao.RendimentoHectare /= countRendimento;
    }

    /// <summary>
    /// Same two queries as the spraying method but with the vehicle application type, folding each
    /// session into IndicadoresVeiculo.
    /// </summary>
    private async Task FuncaoIndicadoresVeiculo()
    {
        Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> consulta =
            await bus.Send(new ObterSessaoDoDispositivo()).WithSync();

        if (!consulta.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisoSessaoDoDispositivo))
        {
            await messageDialog.ShowAsync
            (
                PulvAplicativo.ModeloApresentacaoRelatorioSessaoDispositivoNaoEncontrada + avisoSessaoDoDispositivo,
                default,
                EventLevel.Error
            ).WithSync();
            return;
        }

        // Overwrites the identity stored by the spraying method; both come from the same kind of
        // device session query.
        identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;

        ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao =
            new
            (
                identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                new(identidadeTrabalho, Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Veiculo),
                0,
                100,
                false
            );

        Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho> consultaSessoesDeTrabalho =
            await bus.Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao).WithSync();

        if (!consultaSessoesDeTrabalho.TryGetValue(out PaginaResultado<SessaoDeTrabalho> sessaoTrabalho, out AvisosSessaoDeTrabalho avisoSessaoDeTrabalho))
        {
            await messageDialog.ShowAsync
            (
                PulvAplicativo.SessoesTrabalhoNaoEncontradas + avisoSessaoDeTrabalho,
                default,
                EventLevel.Error
            ).WithSync();
            return;
        }

        int count = sessaoTrabalho.Itens.Length;
        foreach (SessaoDeTrabalho sessaoDeTrabalho in sessaoTrabalho.Itens)
        {
            SomaIndicadoresVeiculo(new IndicadoresVeiculo(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores));
        }
        // The speed sum is divided by every returned session, including those whose speed was null
        // or counted as 0: speeds 10, 600 and 20 give 10 + 0 + 20 = 30, then 30 / 3 = 10. With no
        // sessions the sum stays null and so does the result.
        IndicadoresVeiculo.VelocidadeMedia /= count;
    }

    /// <summary>
    /// Folds one session's vehicle figures into the running totals. Each additive figure follows
    /// one rule: while the total is null it takes the session's value, which may itself be null;
    /// once set, the session's value is added with null counting as 0. Total 5 plus session 3 gives
    /// 8; total null with session null stays null.
    /// </summary>
    private void SomaIndicadoresVeiculo( IndicadoresVeiculo indicadoresVeiculo)
    {
        if ( IndicadoresVeiculo.AreaTrabalhada is null )
        {
            IndicadoresVeiculo.AreaTrabalhada = indicadoresVeiculo.AreaTrabalhada;
        }
        else
        {
            IndicadoresVeiculo.AreaTrabalhada += indicadoresVeiculo.AreaTrabalhada ?? 0;
        }

        if (IndicadoresVeiculo.AreaContorno is null)
        {
            IndicadoresVeiculo.AreaContorno = indicadoresVeiculo.AreaContorno;
        }
        else
        {
            IndicadoresVeiculo.AreaContorno += indicadoresVeiculo.AreaContorno ?? 0;
        }

        if (IndicadoresVeiculo.PerimetroContorno is null)
        {
            IndicadoresVeiculo.PerimetroContorno = indicadoresVeiculo.PerimetroContorno;
        }
        else
        {
            IndicadoresVeiculo.PerimetroContorno += indicadoresVeiculo.PerimetroContorno ?? 0;
        }

        if (IndicadoresVeiculo.DistanciaAplicada is null)
        {
            IndicadoresVeiculo.DistanciaAplicada = indicadoresVeiculo.DistanciaAplicada;
        }
        else
        {
            IndicadoresVeiculo.DistanciaAplicada += indicadoresVeiculo.DistanciaAplicada ?? 0;
        }

        if (IndicadoresVeiculo.DistanciaPercorrida is null)
        {
            IndicadoresVeiculo.DistanciaPercorrida = indicadoresVeiculo.DistanciaPercorrida;
        }
        else
        {
            IndicadoresVeiculo.DistanciaPercorrida += indicadoresVeiculo.DistanciaPercorrida ?? 0;
        }

        if (IndicadoresVeiculo.TempoParado is null)
        {
            IndicadoresVeiculo.TempoParado = indicadoresVeiculo.TempoParado;
        }
        else
        {
            IndicadoresVeiculo.TempoParado += indicadoresVeiculo.TempoParado ?? 0;
        }

        if (IndicadoresVeiculo.TempoTrabalhando is null)
        {
            IndicadoresVeiculo.TempoTrabalhando = indicadoresVeiculo.TempoTrabalhando;
        }
        else
        {
            IndicadoresVeiculo.TempoTrabalhando += indicadoresVeiculo.TempoTrabalhando ?? 0;
        }

        if (IndicadoresVeiculo.TempoTranslado is null)
        {
            IndicadoresVeiculo.TempoTranslado = indicadoresVeiculo.TempoTranslado;
        }
        else
        {
            IndicadoresVeiculo.TempoTranslado += indicadoresVeiculo.TempoTranslado ?? 0;
        }

        if (IndicadoresVeiculo.AreaSemAplicar is null)
        {
            IndicadoresVeiculo.AreaSemAplicar = indicadoresVeiculo.AreaSemAplicar;
        }
        else
        {
            IndicadoresVeiculo.AreaSemAplicar += indicadoresVeiculo.AreaSemAplicar ?? 0;
        }

        // Maximum speed keeps the largest value seen rather than a sum; a null session value is
        // compared and stored as 0.
        if (IndicadoresVeiculo.VelocidadeMaxima is null)
        {
            IndicadoresVeiculo.VelocidadeMaxima = indicadoresVeiculo.VelocidadeMaxima;
        }
        else
        {
            if (IndicadoresVeiculo.VelocidadeMaxima < (indicadoresVeiculo.VelocidadeMaxima ?? 0))
            {
                IndicadoresVeiculo.VelocidadeMaxima = indicadoresVeiculo.VelocidadeMaxima ?? 0;
            }
        }

        if (IndicadoresVeiculo.VelocidadeMedia is null)
        {
            // The first session's average speed takes the same 500 limit as the later ones.
            IndicadoresVeiculo.VelocidadeMedia = indicadoresVeiculo.VelocidadeMedia >= 500 ? 0 : indicadoresVeiculo.VelocidadeMedia;
        }
        else
        {
            // Later sessions add their average only when it is below 500; a value of 500 or more,
            // or null, adds 0, though the session still counts in the caller's division.
            IndicadoresVeiculo.VelocidadeMedia +=
                indicadoresVeiculo.VelocidadeMedia < 500 ? indicadoresVeiculo.VelocidadeMedia : 0;
        }
    }

    private void SomaIndicadoresPulverizacao(IndicadoresPulverizacao indicadoresPulverizacao)
    {
        // Same pattern as the vehicle figures: a null total takes the session's value, a set total
        // adds it (null adding 0). The total area is the field's, not summed: the latest session
        // that has one sets it.
        IndicadoresPulverizacao.AreaPercorridaHectare = Somar(IndicadoresPulverizacao.AreaPercorridaHectare, indicadoresPulverizacao.AreaPercorridaHectare);
        IndicadoresPulverizacao.AreaTotal = indicadoresPulverizacao.AreaTotal ?? IndicadoresPulverizacao.AreaTotal;
        IndicadoresPulverizacao.ProdutoAplicado = Somar(IndicadoresPulverizacao.ProdutoAplicado, indicadoresPulverizacao.ProdutoAplicado);

        // The yield is summed over the sessions that have one and counted, so the caller's
        // division by countRendimento gives their mean.
        if (indicadoresPulverizacao.RendimentoHectare is not null)
        {
            countRendimento++;
            IndicadoresPulverizacao.RendimentoHectare = Somar(IndicadoresPulverizacao.RendimentoHectare, indicadoresPulverizacao.RendimentoHectare);
        }
    }

    /// <summary>
    /// Null-aware addition for the spraying totals: null and 2 give 2, 5 and null give 5, null and
    /// null stay null.
    /// </summary>
    private static float? Somar(float? total, float? valor) => total is null ? valor : total + (valor ?? 0);

    private void GerarPorcentagem()
    {
        // Each vehicle time as a share of the three together. With no time recorded the texts
        // stay empty.
        float trabalhando = IndicadoresVeiculo.TempoTrabalhando ?? 0;
        float translado = IndicadoresVeiculo.TempoTranslado ?? 0;
        float parado = IndicadoresVeiculo.TempoParado ?? 0;
        float total = trabalhando + translado + parado;
        if (total <= 0)
            return;

        // With 30 working, 10 in transit and 10 stopped the total is 50, giving 60%, 20% and 20%.
        // The 0.# format keeps at most one decimal, so a third shows as 33.3%, with the current
        // culture's decimal separator.
        TrabalhadoPorcentagem = $"{100 * trabalhando / total:0.#}%";
        EmTransladoPorcentagem = $"{100 * translado / total:0.#}%";
        ParadoPorcentagem = $"{100 * parado / total:0.#}%";
    }
}
