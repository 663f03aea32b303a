// Stand-in for the host terminal's controller record service (records, tank level); not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>Whether the device's spraying record exists.</summary>
        public bool AplicandoPulverizacao { get; set; }

        /// <summary>The spraying controller records, by controller type.</summary>
        public Dictionary<IdentidadeTipoControladorPulverizacao, ParametroTipoAplicacaoPulverizacao> ControladoresPulverizacao { get; } = [];

        /// <summary>Litres in the tank, by spraying controller type.</summary>
        public Dictionary<IdentidadeTipoControladorPulverizacao, float> NivelTanque { get; } = [];

        /// <summary>Called after each change of the tank level.</summary>
        public Action? NivelTanqueAlterado { get; set; }
    }

    public class ServicoControladores : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterOuInicializarDispositivoAplicandoPulverizacao, Result<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando>>(m =>
            {
                armazem.AplicandoPulverizacao = true;
                return Result<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando>.Sucesso(new(m.IdentidadeDispositivo));
            });
            host.Bus.Handle<ObterDispositivoControlandoPulverizacao, Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>>(m =>
            {
                if (!armazem.ControladoresPulverizacao.TryGetValue(m.Tipo, out var parametros))
                {
                    if (m.Larguras is null)
                        return Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>.Falha(AvisosDispositivoControlando.NaoEncontrado);
                    if (!armazem.AplicandoPulverizacao)
                        return Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>.Falha(AvisosDispositivoControlando.DispositivoAplicandoNaoEncontrado);
                    parametros = armazem.ControladoresPulverizacao[m.Tipo] = new ParametroTipoAplicacaoPulverizacao { LargurasSecoes = m.Larguras };
                }
                // A copy, so a screen's edits reach the store only through Alterar.
                var identidade = new IdentidadeDispositivoControlando(m.IdentidadeDispositivo, new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Pulverizacao, (ushort)m.Tipo));
                return Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>.Sucesso(new(identidade, parametros.Copiar()));
            });
            host.Bus.Handle<AlterarDispositivoControlandoPulverizacao, AvisosDispositivoControlando>(m =>
            {
                var tipo = (IdentidadeTipoControladorPulverizacao)m.Dispositivo.Identidade.IdentidadeTipoControlador.Valor;
                if (!armazem.ControladoresPulverizacao.ContainsKey(tipo))
                    return AvisosDispositivoControlando.NaoEncontrado;
                armazem.ControladoresPulverizacao[tipo] = m.Dispositivo.Parametros.Copiar();
                return AvisosDispositivoControlando.Sucesso;
            });
            host.Bus.Handle<ComandoAbastecerTanque, AvisosControlador>(m =>
            {
                armazem.NivelTanque[(IdentidadeTipoControladorPulverizacao)m.IdentidadeDispositivoControlando.IdentidadeTipoControlador.Valor] = m.Litros;
                armazem.NivelTanqueAlterado?.Invoke();
                return AvisosControlador.Sucesso;
            });
        }
    }
}
