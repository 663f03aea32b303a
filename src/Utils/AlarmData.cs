/*
 * Turns an alarm identity and a timestamp into display-ready text. The constructor formats the
 * date and time as strings and asks IdentificarAlarme for a name and a priority label.
 * IdentificarAlarme picks one of two lookup tables by the alarm's application type, and each table
 * maps the numeric Valor to a pair of resource strings. The struct cannot change after
 * construction. Equality and hashing use only the stored strings and the summary flag, never the
 * original DateTime.
 */
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;

public readonly struct AlarmData : IEquatable<AlarmData>
{
    public AlarmData(IdentidadeAlarme identidadeAlarme, DateTime date, bool alarmeResumido)
    {
        // Every property is given a value before IdentificarAlarme is called, so the struct is
        // fully assigned when an instance method runs on this inside the constructor. The
        // placeholders are overwritten below.
        this.Name = string.Empty;
        this.Date = string.Empty;
        this.Time = string.Empty;
        this.Prioridade = string.Empty;
        this.AlarmeResumido = false;

        this.IdentificarAlarme(identidadeAlarme, out string name, out string prioridade);

        this.Name = name;
        this.Prioridade = prioridade;
        // These are fixed patterns that do not depend on culture: day/month/year with a
        // zero-padded two-digit day and month and a four-digit year, and a 24-hour time. For
        // example, hour 9, minute 7, second 3 gives "09:07:03". Anything below one second is
        // dropped.
        this.Date = $"{date.Day:00}/{date.Month:00}/{date.Year:0000}";
        this.Time = $"{date.Hour:00}:{date.Minute:00}:{date.Second:00}";
        this.AlarmeResumido = alarmeResumido;
    }

    public string Name { get; }
    public string Date { get; }
    public string Time { get; }
    public string Prioridade { get; }

    /// <summary>
    /// Passed through unchanged and included in both equality and the hash code.
    /// </summary>
    public bool AlarmeResumido { get; }

    public static bool operator ==(AlarmData left, AlarmData right) => left.Equals(right);

    public static bool operator !=(AlarmData left, AlarmData right) => !(left == right);

    /// <summary>
    /// A null argument or any object that is not an AlarmData yields false.
    /// </summary>
    public override bool Equals(object obj) => obj is AlarmData item ? this.Equals(item) : false;

    /// <summary>
    /// Combines the same five values that Equals compares, so alarms that are equal also hash
    /// equal.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(this.Name, this.Date, this.Time, this.Prioridade, this.AlarmeResumido);

    /// <summary>
    /// Comparison is over the formatted text, so two alarms of the same type and value whose
    /// timestamps differ only below one second are equal.
    /// </summary>
    public bool Equals(AlarmData other) => this.Name == other.Name && this.Date == other.Date && this.Time == other.Time && this.Prioridade == other.Prioridade && this.AlarmeResumido == other.AlarmeResumido;

    private void IdentificarAlarme(IdentidadeAlarme identidadeAlarme, out string name, out string prioridade)
    {
        // Both outputs stay empty when the application type is neither spraying nor vehicle,
        // because neither branch then runs.
        name = string.Empty;
        prioridade = string.Empty;

        if (identidadeAlarme.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Pulverizacao)
        {
            IdentificarAlarmePulverizacao(identidadeAlarme, out name, out prioridade);
        }
        else if (identidadeAlarme.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Veiculo)
        {
            IdentificarAlarmeVeiculo(identidadeAlarme, out name, out prioridade);
        }
    }

    private void IdentificarAlarmePulverizacao(IdentidadeAlarme identidadeAlarmePulverizacao, out string name, out string prioridade)
    {
        // Each Valor from 0 through 9 has a case, and any other value leaves both name and
        // priority empty. Each case pairs a name resource with one of three priority resources:
        // low, medium or high.
        name = string.Empty;
        prioridade = string.Empty;

        switch (identidadeAlarmePulverizacao.Valor)
        {
            case 0:
                name = Resources.PulvAplicativo.AlarmDefinitionsNenhum;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsBaixaPrioridade;
                break;

            case 1:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoVazaoMinimaLitrosPorMinuto;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 2:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoCapacidadeTanqueMinimaLitros;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;

            case 3:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoDoseAltas;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 4:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoDoseBaixada;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 5:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoFluxoParado;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 6:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoPerdaDeSinalGps;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 7:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoFalhaFecharVálvula;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 8:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoSistemaCalibrado;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;
            case 9:
                name = Resources.PulvAplicativo.AlarmDefinitionsPulverizacaoTanqueAbastercido;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;
        }
    }

    private void IdentificarAlarmeVeiculo(IdentidadeAlarme identidadeAlarme, out string name, out string prioridade)
    {
        // Only 0 to 9 are mapped here too, and other values produce empty strings. The same number
        // selects a different pair, though: 1 gives AlarmDefinitionsVeiculoVelocidadeMaxima at
        // medium priority, not the spraying flow resource at high priority.
        name = string.Empty;
        prioridade = string.Empty;

        switch (identidadeAlarme.Valor)
        {
            case 0:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoNenhum;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsBaixaPrioridade;
                break;

            case 1:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeMaxima;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;

            case 2:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeAngularMaxima;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;

            case 3:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoDesvioTrajetoria;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 4:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoSaiuDaBordadura;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 5:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoTipoDeSinalGPS;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsMediaPrioridade;
                break;

            case 6:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoPerdaDeSinalGPS;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 7:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoQuantidadeBaixasDeSatelite;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsAltaPrioridade;
                break;

            case 8:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoBandeira;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsBaixaPrioridade;
                break;

            case 9:
                name = Resources.PulvAplicativo.AlarmDefinitionsVeiculoGanhaSinhalGPS;
                prioridade = Resources.PulvAplicativo.AlarmDefinitionsBaixaPrioridade;
                break;
        }
    }
}
