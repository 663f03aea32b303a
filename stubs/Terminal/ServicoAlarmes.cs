// Stand-in for the host terminal's alarm service: stored alarms, their queries and events; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        public List<ApontamentoAlarme> Alarmes { get; } = [];

        public List<ApontamentoAlarmeResumido> AlarmesResumidos { get; } = [];

        /// <summary>Records an alarm of a job and publishes it to the subscribers of its application.</summary>
        public Task RegistrarAlarme(IdentidadeTrabalho trabalho, IdentidadeAlarme alarme, DateTime quando, bool resumido = false)
        {
            var porAplicacao = new IdentidadeTrabalhoPorAplicacao(trabalho, alarme.IdentidadeTipoAplicacao);
            var veiculo = alarme.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Veiculo;
            if (resumido)
            {
                var apontamento = new ApontamentoAlarmeResumido(new IdentidadeApontamentoAlarmeResumido(porAplicacao, alarme, new DataHora(quando)));
                AlarmesResumidos.Add(apontamento);
                return veiculo
                    ? Bus.Publish(new ApontamentoAlarmeResumidoAlterada<SensoresVeiculo>(apontamento))
                    : Bus.Publish(new ApontamentoAlarmeResumidoAlterada<SensoresPulverizacao>(apontamento));
            }
            var completo = new ApontamentoAlarme(new IdentidadeApontamentoAlarme(porAplicacao, alarme, new DataHora(quando)));
            Alarmes.Add(completo);
            return veiculo
                ? Bus.Publish(new ApontamentoAlarmeAlterada<SensoresVeiculo>(completo))
                : Bus.Publish(new ApontamentoAlarmeAlterada<SensoresPulverizacao>(completo));
        }
    }

    public class ServicoAlarmes : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>>(m =>
                Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>.Sucesso(Paginar(
                    armazem.Alarmes.Where(a => a.Identidade.IdentidadeTrabalhoPorAplicacao == m.IdentidadeTrabalhoPorAplicacao),
                    a => a.Identidade.DataHora.Valor, m.Pagina, m.TamanhoPagina, m.Ascendente)));
            host.Bus.Handle<ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>>(m =>
                Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>.Sucesso(Paginar(
                    armazem.AlarmesResumidos.Where(a => a.Identidade.IdentidadeTrabalhoPorAplicacao == m.IdentidadeTrabalhoPorAplicacao),
                    a => a.Identidade.DataHora.Valor, m.Pagina, m.TamanhoPagina, m.Ascendente)));
        }

        /// <summary>Orders by time (newest first unless ascending) and takes one page.</summary>
        public static PaginaResultado<T> Paginar<T>(IEnumerable<T> itens, Func<T, DateTime> quando, int pagina, int tamanhoPagina, bool ascendente)
        {
            var ordenados = (ascendente ? itens.OrderBy(quando) : itens.OrderByDescending(quando)).ToArray();
            var pular = (long)pagina * tamanhoPagina;
            return new PaginaResultado<T>([.. ordenados.Skip((int)Math.Min(pular, int.MaxValue)).Take(tamanhoPagina)], ordenados.Length);
        }
    }
}
