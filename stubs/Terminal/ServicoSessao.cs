// Stand-in for the host terminal's device session service; not this project's code.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Terminal
{
    public class ServicoSessao : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterSessaoDoDispositivo, Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>>(m =>
                armazem.Sessao is { } sessao && (m.Identidade is null || m.Identidade == sessao.Identidade)
                    ? Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>.Sucesso(new SessaoDoDispositivo(sessao.Identidade) { Comando = sessao.Comando.Copiar(), Configuracao = sessao.Configuracao })
                    : Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>.Falha(armazem.Sessao is null ? AvisosSessaoDoDispositivo.SessaoFechada : AvisosSessaoDoDispositivo.SessaoNaoEncontrada));
            host.Bus.Handle<AlterarComandoSessaoDoDispositivo, AvisosSessaoDoDispositivo>(m =>
            {
                if (armazem.Sessao is not { } sessao || sessao.Identidade != m.Identidade)
                    return AvisosSessaoDoDispositivo.SessaoNaoEncontrada;
                sessao.Comando = m.Comando.Copiar();
                return AvisosSessaoDoDispositivo.Nulo;
            });
        }
    }
}
