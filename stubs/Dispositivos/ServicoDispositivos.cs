// Stand-in for the host terminal's device services: the shared controllers, monitor and dialogs, vehicle records, controller commands; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>Whether the device's vehicle record exists.</summary>
        public bool AplicandoVeiculo { get; set; }

        /// <summary>The vehicle controller records, by controller type.</summary>
        public Dictionary<IdentidadeTipoControladorVeiculo, ParametroTipoAplicacaoVeiculo> ControladoresVeiculo { get; } = [];
    }

    /// <summary>Registers the controllers, the monitor, the electronics status and the file dialog as shared objects.</summary>
    public class ServicoDispositivos : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            var c = host.Container;
            var pulverizacao = new ModeloAplicacaoControladorPulverizacao[]
            {
                c.Registrar(new ModeloAplicacaoControladorPulverizacaoPonteH(armazem)),
                c.Registrar(new ModeloAplicacaoControladorPulverizacaoTransistor(armazem)),
            };
            c.Registrar(new ModeloAplicacaoControladorVeiculoGuia(armazem));
            c.Registrar(new ModeloAplicacaoControladorVeiculoNenhum(armazem));
            c.Registrar(new MonitorDispositivos());
            c.Registrar(new ServicoStatusEletronica());
            c.Registrar(new OpenFileDialog());

            AvisosControlador Enviar(IdentidadeDispositivoControlando identidade, Func<ModeloAplicacaoControladorPulverizacao, AvisosControlador> enviar)
                => pulverizacao.FirstOrDefault(p => p.Controlador?.Identidade == identidade) is { } p ? enviar(p) : AvisosControlador.ControladorNaoInicializado;
            host.Bus.Handle<ComandoSetDoseTeorica, AvisosControlador>(m => Enviar(m.IdentidadeDispositivoControlando, p => p.DefinirDoseTeorica(m.Dose)));
            host.Bus.Handle<ComandoSetTimeTelemetria, AvisosControlador>(m => Enviar(m.IdentidadeDispositivoControlando, p => p.DefinirTimeTelemetria(m.Tempo)));

            host.Bus.Handle<ObterOuInicializarDispositivoAplicandoVeiculo, Result<DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo>, AvisosDispositivoAplicando>>(m =>
            {
                armazem.AplicandoVeiculo = true;
                return Result<DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo>, AvisosDispositivoAplicando>.Sucesso(new(m.IdentidadeDispositivo));
            });
            host.Bus.Handle<ObterDispositivoControlandoVeiculo, Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>>(m =>
            {
                if (!armazem.ControladoresVeiculo.TryGetValue(m.Tipo, out var parametros))
                {
                    if (m.Larguras is null)
                        return Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>.Falha(AvisosDispositivoControlando.NaoEncontrado);
                    if (!armazem.AplicandoVeiculo)
                        return Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>.Falha(AvisosDispositivoControlando.DispositivoAplicandoNaoEncontrado);
                    parametros = armazem.ControladoresVeiculo[m.Tipo] = new ParametroTipoAplicacaoVeiculo { LargurasSecoes = m.Larguras };
                }
                var identidade = new IdentidadeDispositivoControlando(m.IdentidadeDispositivo, new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Veiculo, (ushort)m.Tipo));
                return Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>.Sucesso(new(identidade, parametros.Copiar()));
            });
        }
    }
}
