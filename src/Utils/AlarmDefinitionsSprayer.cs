/*
 * Gives the sprayer app a fixed lookup from alarm identities to a display text and a priority
 * label. The identities come from the spraying and vehicle alarm factories, and both texts come
 * from the localized resource class. Three priority label constants sit beside the table, but the
 * table reads its labels from resources rather than from them.
 */
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Resources;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils
{
    /// <summary>
    /// Static, so the table is built once, when the class is first used, and every caller shares
    /// it.
    /// </summary>
    public static class AlarmDefinitionsSprayer
    {
        #region Constantes

        /// <summary>
        /// Literal Portuguese labels for the three priority levels. As compile-time constants they
        /// are copied into any assembly that uses them, so they keep this wording whatever the
        /// resource language.
        /// </summary>
        public const string AltaPrioridade = "Alta Prioridade";
        public const string MediaPrioridade = "Média Prioridade";
        public const string BaixaPrioridade = "Baixa Prioridade";

        #endregion

        #region Variáveis

        /// <summary>
        /// Each value pairs a message with a priority text. The collection initializer fills the
        /// table through Add, so if two listed identities compare equal, Add throws and the class
        /// fails to initialize. Texts are read from resources once at that moment, so a later
        /// culture change leaves them as they were. Indexing with an identity that is not listed
        /// throws KeyNotFoundException. The Nenhum entries from both factories are present, each
        /// with low priority, so lookups for them succeed.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<Maquina.Mensagens.ModuloControlador.Alarmes.Dados.IdentidadeAlarme, (string texto, string prioridade)> Alarms = new System.Collections.Generic.Dictionary<Maquina.Mensagens.ModuloControlador.Alarmes.Dados.IdentidadeAlarme, (string texto, string prioridade)>()
        {
            {FabricaIdentidadeAlarmePulverizacao.Nenhum, (PulvAplicativo.AlarmDefinitionsNenhum, PulvAplicativo.AlarmDefinitionsBaixaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.VazaoMinimaLitrosPorMinuto, (PulvAplicativo.AlarmDefinitionsPulverizacaoVazaoMinimaLitrosPorMinuto, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.CapacidadeTanqueMinimaLitros, (PulvAplicativo.AlarmDefinitionsPulverizacaoCapacidadeTanqueMinimaLitros, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.DoseAltas, (PulvAplicativo.AlarmDefinitionsPulverizacaoDoseAltas, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.DoseBaixada, (PulvAplicativo.AlarmDefinitionsPulverizacaoDoseBaixada, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.FluxoParado, (PulvAplicativo.AlarmDefinitionsPulverizacaoFluxoParado, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.PerdaDeSinalGps, (PulvAplicativo.AlarmDefinitionsPulverizacaoPerdaDeSinalGps, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.FalhaFecharVálvula, (PulvAplicativo.AlarmDefinitionsPulverizacaoFalhaFecharVálvula, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.SistemaCalibrado, (PulvAplicativo.AlarmDefinitionsPulverizacaoSistemaCalibrado, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},
            {FabricaIdentidadeAlarmePulverizacao.TanqueAbastercido, (PulvAplicativo.AlarmDefinitionsPulverizacaoTanqueAbastercido, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},

            {FabricaIdentidadeAlarmeVeiculo.Nenhum, (PulvAplicativo.AlarmDefinitionsVeiculoNenhum, PulvAplicativo.AlarmDefinitionsBaixaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.VelocidadeMaxima, (PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeMaxima, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.VelocidadeAngularMaxima, (PulvAplicativo.AlarmDefinitionsVeiculoVelocidadeAngularMaxima, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.DesvioTrajetoria, (PulvAplicativo.AlarmDefinitionsVeiculoDesvioTrajetoria, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.SaiuDaBordadura, (PulvAplicativo.AlarmDefinitionsVeiculoSaiuDaBordadura, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.TipoDeSinalGPS, (PulvAplicativo.AlarmDefinitionsVeiculoTipoDeSinalGPS, PulvAplicativo.AlarmDefinitionsMediaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.PerdaDeSinalGPS, (PulvAplicativo.AlarmDefinitionsVeiculoPerdaDeSinalGPS, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.QuantidadeBaixasDeSatelite, (PulvAplicativo.AlarmDefinitionsVeiculoQuantidadeBaixasDeSatelite, PulvAplicativo.AlarmDefinitionsAltaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.Bandeira, (PulvAplicativo.AlarmDefinitionsVeiculoBandeira, PulvAplicativo.AlarmDefinitionsBaixaPrioridade)},
            {FabricaIdentidadeAlarmeVeiculo.GanhaSinhalGPS, (PulvAplicativo.AlarmDefinitionsVeiculoGanhaSinhalGPS, PulvAplicativo.AlarmDefinitionsBaixaPrioridade)}
        };

        #endregion
    }
}
