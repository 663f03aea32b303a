// Stand-in for the host terminal's device application records (the terminal's own application: GPS antenna) and their service; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.DispositivoAplicativos;

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.Aplicativos
{
    public class ParametrosAplicativoSolribex
    {
        /// <summary>The GPS antenna fitted; null until it is set up.</summary>
        public string? TipoAntena { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSolribex.DispositivoAplicativos
{
    public class ObterOuInicializarDispositivoAplicativoSolribex(IdentidadeDispositivo identidadeDispositivo)
        : IConsulta<DispositivoAplicativo<ParametrosAplicativoSolribex>, AvisosDispositivoAplicativo>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
    }

    public static class RepositorioDispositivoAplicativoSolribex
    {
        /// <summary>The device's record of the terminal application, created (with no antenna) on first use.</summary>
        public static Task<Result<DispositivoAplicativo<ParametrosAplicativoSolribex>, AvisosDispositivoAplicativo>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoAplicativo)
            => bus.Send(new ObterOuInicializarDispositivoAplicativoSolribex(identidadeDispositivoAplicativo));
    }
}

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        /// <summary>The device's terminal application record; null until first read.</summary>
        public ParametrosAplicativoSolribex? AplicativoSolribex { get; set; }
    }

    public class ServicoDispositivoAplicativoSolribex : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterOuInicializarDispositivoAplicativoSolribex, Result<DispositivoAplicativo<ParametrosAplicativoSolribex>, AvisosDispositivoAplicativo>>(m =>
                m.IdentidadeDispositivo == armazem.Dispositivo
                    ? Result<DispositivoAplicativo<ParametrosAplicativoSolribex>, AvisosDispositivoAplicativo>.Sucesso(new() { Parametros = armazem.AplicativoSolribex ??= new() })
                    : Result<DispositivoAplicativo<ParametrosAplicativoSolribex>, AvisosDispositivoAplicativo>.Falha(AvisosDispositivoAplicativo.DispositivoAplicativoNaoEncontrado));
        }
    }
}
