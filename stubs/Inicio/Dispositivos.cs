// Stand-in for the host terminal's device, operator, vehicle and application records and queries; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados
{
    public record NumeroSerieDoDispositivo(string NumeroSerie);

    public record TipoLinguagem(TipoLinguagem.Tipo Linguagem)
    {
        public enum Tipo { PortugueseBrazilian, Spanish, English, Italian, Malay, Indonesian }
    }

    /// <summary>The terminal's device as stored: its serial number and language.</summary>
    public record Dispositivo(IdentidadeDispositivo Identidade, NumeroSerieDoDispositivo NumeroSerie, TipoLinguagem TipoLinguagem);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos
{
    public enum AvisosDispositivo { Nulo = 0, DispositivoNaoEncontrado }

    public class ObterNumeroSerieDoDispositivo : IConsulta<NumeroSerieDoDispositivo, AvisosDispositivo>;

    public class ObterDispositivo(IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidade) : IConsulta<Dispositivo, AvisosDispositivo>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeDispositivo Identidade { get; } = identidade;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores
{
    public enum AvisosOperador { Nulo = 0, OperadorNaoEncontrado }

    public record Operador(Guid Identidade, string Nome);

    public class ObterOperador(IdentidadeDispositivo identidadeDispositivo, Guid? identidadeOperador) : IConsulta<Operador, AvisosOperador>
    {
        public Guid? IdentidadeOperador { get; } = identidadeOperador;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos
{
    public enum AvisosVeiculo { Nulo = 0, VeiculoNaoEncontrado }

    public record Veiculo(Guid Identidade, string Nome);

    public class ObterVeiculo(IdentidadeDispositivo identidadeDispositivo, Guid? identidadeVeiculo) : IConsulta<Veiculo, AvisosVeiculo>
    {
        public Guid? IdentidadeVeiculo { get; } = identidadeVeiculo;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo
{
    /// <summary>Replaces what the session works with (operator, vehicle, job).</summary>
    public class AlterarComandoSessaoDoDispositivo(IdentidadeDispositivo identidadeDispositivo, IdentidadeSessaoDoDispositivo identidade, ComandoSessaoDoDispositivo comando)
        : IComando<AvisosSessaoDoDispositivo>
    {
        public IdentidadeSessaoDoDispositivo Identidade { get; } = identidade;

        public ComandoSessaoDoDispositivo Comando { get; } = comando;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    /// <summary>A stored application configuration and its name.</summary>
    public record ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativo Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos
{
    public enum AvisosConfiguracaoAplicativo { Nulo = 0, ConfiguracaoNaoEncontrada }

    public class ObterConfiguracaoAplicativo(IdentidadeDispositivo identidadeDispositivo, IdentidadeConfiguracaoAplicativo identidade)
        : IConsulta<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>
    {
        public IdentidadeConfiguracaoAplicativo Identidade { get; } = identidade;
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo
{
    public enum AvisosDispositivoAplicativo { Nulo = 0, DispositivoAplicativoNaoEncontrado }

    /// <summary>A device's record of one application: its default configuration and parameters.</summary>
    public class DispositivoAplicativo<TParametros> where TParametros : new()
    {
        public IdentidadeConfiguracaoAplicativo ConfiguracaoPadrao { get; set; } = new(new IdentidadeAplicativo(0), 0);

        public TParametros Parametros { get; set; } = new();
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;

    public class ParametrosAplicativoSprayer;

    public class ObterOuInicializarDispositivoAplicativoSprayer(IdentidadeDispositivo identidadeDispositivo)
        : IConsulta<DispositivoAplicativo<ParametrosAplicativoSprayer>, AvisosDispositivoAplicativo>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
    }

    public class AlterarDispositivoAplicativoSprayer(IdentidadeDispositivo identidadeDispositivo, DispositivoAplicativo<ParametrosAplicativoSprayer> dispositivoAplicativo)
        : IComando<AvisosDispositivoAplicativo>
    {
        public DispositivoAplicativo<ParametrosAplicativoSprayer> DispositivoAplicativo { get; } = dispositivoAplicativo;
    }

    public static class RepositorioDispositivoAplicativoSprayer
    {
        /// <summary>The device's sprayer record; a new one has no configuration chosen.</summary>
        public static Task<Result<DispositivoAplicativo<ParametrosAplicativoSprayer>, AvisosDispositivoAplicativo>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoAplicativo, CancellationToken cancellationToken = default)
            => bus.Send(new ObterOuInicializarDispositivoAplicativoSprayer(identidadeDispositivoAplicativo));

        public static Task<AvisosDispositivoAplicativo> Alterar(Bus bus, IdentidadeDispositivo identidadeDispositivo, DispositivoAplicativo<ParametrosAplicativoSprayer> dispositivoAplicativo)
            => bus.Send(new AlterarDispositivoAplicativoSprayer(identidadeDispositivo, dispositivoAplicativo));
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos
{
    /// <summary>The host's contract for the sprayer plug-in's start.</summary>
    public interface AplicativoSprayer
    {
        Task Iniciar(CancellationToken cancellationToken);
    }

    /// <summary>The host's contract for the spraying plug-in's start.</summary>
    public interface AplicativoPulverizacao
    {
        Task Iniciar(CancellationToken cancellationToken);
    }
}
