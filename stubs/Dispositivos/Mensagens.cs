// Stand-in for the host terminal's controller commands and vehicle controller records and repositories; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;

namespace Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico
{
    /// <summary>Sends a spraying controller the theoretical dose (litres per minute).</summary>
    public class ComandoSetDoseTeorica(IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivoControlando identidadeDispositivoControlando, float dose)
        : IComando<AvisosControlador>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeDispositivoControlando IdentidadeDispositivoControlando { get; } = identidadeDispositivoControlando;

        public float Dose { get; } = dose;
    }

    /// <summary>Sends a spraying controller the telemetry interval.</summary>
    public class ComandoSetTimeTelemetria(IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivoControlando identidadeDispositivoControlando, float tempo)
        : IComando<AvisosControlador>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeDispositivoControlando IdentidadeDispositivoControlando { get; } = identidadeDispositivoControlando;

        public float Tempo { get; } = tempo;
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando
{
    /// <summary>One section of a controller record.</summary>
    public record Secao(Metre Largura);

    public static class SecoesDispositivoControlando
    {
        extension(DispositivoControlando<ParametroTipoAplicacaoPulverizacao> dispositivo)
        {
            public Secao[] Secoes => [.. dispositivo.Parametros.LargurasSecoes.Select(l => new Secao(l))];
        }

        extension(DispositivoControlando<ParametroTipoAplicacaoVeiculo> dispositivo)
        {
            public Secao[] Secoes => [.. dispositivo.Parametros.LargurasSecoes.Select(l => new Secao(l))];
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposAplicacao
{
    /// <summary>The vehicle parameters a controller record keeps.</summary>
    public partial class ParametroTipoAplicacaoVeiculo
    {
        public Metre[] LargurasSecoes { get; set; } = [];

        public ParametroTipoAplicacaoVeiculo Copiar() => (ParametroTipoAplicacaoVeiculo)MemberwiseClone();
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores
{
    public class MetasSensorVeiculo;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes
{
    public class MetasAlarmeVeiculo;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Indicadores
{
    public class MetasIndicadorVeiculo;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosAplicando
{
    public class ObterOuInicializarDispositivoAplicandoVeiculo(IdentidadeDispositivo identidadeDispositivo)
        : IConsulta<DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo>, AvisosDispositivoAplicando>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
    }

    public static class RepositorioDispositivoAplicandoVeiculo
    {
        /// <summary>The device's vehicle record, created on first use.</summary>
        public static Task<Result<DispositivoAplicando<MetasSensorVeiculo, MetasAlarmeVeiculo, MetasIndicadorVeiculo, ParametroTipoAplicacaoVeiculo>, AvisosDispositivoAplicando>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoAplicando, CancellationToken cancellationToken = default)
            => bus.Send(new ObterOuInicializarDispositivoAplicandoVeiculo(identidadeDispositivoAplicando));
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.DispositivosControlando
{
    /// <summary>The device's record of a vehicle controller; <see cref="Larguras"/> set creates it when missing.</summary>
    public class ObterDispositivoControlandoVeiculo(IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorVeiculo tipo, Metre[]? larguras)
        : IConsulta<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTipoControladorVeiculo Tipo { get; } = tipo;

        public Metre[]? Larguras { get; } = larguras;
    }

    public static class RepositorioDispositivoControlandoVeiculo
    {
        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>> Obter(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoControlando, IdentidadeTipoControladorVeiculo tipo, CancellationToken cancellationToken = default)
            => bus.Send(new ObterDispositivoControlandoVeiculo(identidadeDispositivoControlando, tipo, null));

        /// <summary>Creates the record with the given section widths when the device has none.</summary>
        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoVeiculo>, AvisosDispositivoControlando>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoControlando, IdentidadeTipoControladorVeiculo tipo, params Metre[] larguraSecoes)
            => bus.Send(new ObterDispositivoControlandoVeiculo(identidadeDispositivoControlando, tipo, larguraSecoes));
    }
}
