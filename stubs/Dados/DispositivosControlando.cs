// Stand-in for the host terminal's controller records and their repositories; not this project's code.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando
{
    public enum AvisosDispositivoControlando { Sucesso = 0, NaoEncontrado, DispositivoAplicandoNaoEncontrado }

    /// <summary>A device's record of one controller, with that controller's parameters.</summary>
    public class DispositivoControlando<TParametros>(IdentidadeDispositivoControlando identidade, TParametros parametros)
    {
        public IdentidadeDispositivoControlando Identidade { get; } = identidade;

        public TParametros Parametros { get; set; } = parametros;
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando
{
    public enum AvisosDispositivoAplicando { Sucesso = 0, NaoEncontrado }

    /// <summary>A device's record of one application (spraying), with its goals.</summary>
    public class DispositivoAplicando<TMetasSensor, TMetasAlarme, TMetasIndicador, TParametros>(IdentidadeDispositivo identidadeDispositivo)
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao
{
    /// <summary>The spraying parameters a controller record keeps.</summary>
    public class ParametroTipoAplicacaoPulverizacao
    {
        public float? Dose1 { get; set; }

        public float? Dose2 { get; set; }

        public float? Dose3 { get; set; }

        public float? CapacidadeDoTanque { get; set; }

        public float? PorcentagemNivelDoTanqueAlarme { get; set; }

        public Metre[] LargurasSecoes { get; set; } = [];

        public ParametroTipoAplicacaoPulverizacao Copiar() => (ParametroTipoAplicacaoPulverizacao)MemberwiseClone();
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores
{
    public class MetasSensorPulverizacao;

    public class SensoresPulverizacao;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Alarmes
{
    public class MetasAlarmePulverizacao;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores
{
    public class MetasIndicadorPulverizacao;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosAplicando
{
    public class ObterOuInicializarDispositivoAplicandoPulverizacao(IdentidadeDispositivo identidadeDispositivo)
        : IConsulta<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;
    }

    public static class RepositorioDispositivoAplicandoPulverizacao
    {
        /// <summary>The device's spraying record, created on first use.</summary>
        public static Task<Result<DispositivoAplicando<MetasSensorPulverizacao, MetasAlarmePulverizacao, MetasIndicadorPulverizacao, ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoAplicando>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoAplicando)
            => bus.Send(new ObterOuInicializarDispositivoAplicandoPulverizacao(identidadeDispositivoAplicando));
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.DispositivosControlando
{
    /// <summary>The device's record of a spraying controller; <see cref="Larguras"/> set creates it when missing.</summary>
    public class ObterDispositivoControlandoPulverizacao(IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorPulverizacao tipo, Metre[]? larguras)
        : IConsulta<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTipoControladorPulverizacao Tipo { get; } = tipo;

        public Metre[]? Larguras { get; } = larguras;
    }

    public class AlterarDispositivoControlandoPulverizacao(DispositivoControlando<ParametroTipoAplicacaoPulverizacao> dispositivo)
        : IComando<AvisosDispositivoControlando>
    {
        public DispositivoControlando<ParametroTipoAplicacaoPulverizacao> Dispositivo { get; } = dispositivo;
    }

    public static class RepositorioDispositivoControlandoPulverizacao
    {
        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>> Obter(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoControlando, IdentidadeTipoControladorPulverizacao tipo)
            => bus.Send(new ObterDispositivoControlandoPulverizacao(identidadeDispositivoControlando, tipo, null));

        /// <summary>Creates the record with one section of the given width when the device has none.</summary>
        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoPulverizacao>, AvisosDispositivoControlando>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivo identidadeDispositivoControlando, IdentidadeTipoControladorPulverizacao tipo, params Metre[] larguraSecoes)
            => bus.Send(new ObterDispositivoControlandoPulverizacao(identidadeDispositivoControlando, tipo, larguraSecoes));

        public static Task<AvisosDispositivoControlando> Alterar(Bus bus, IdentidadeDispositivo identidadeDispositivo, DispositivoControlando<ParametroTipoAplicacaoPulverizacao> dispositivo)
            => bus.Send(new AlterarDispositivoControlandoPulverizacao(dispositivo));
    }
}

namespace Solribex.Maquina.Controladores.Mensagens.Controladores
{
    public enum AvisosControlador { Sucesso = 0, Nenhum = 0, SemPendencias = 0, CommandAccepted = 0, DefinicaoPendente, ControladorNaoInicializado, ValorInvalido }
}

namespace Solribex.Maquina.Controladores.Mensagens.Pulverizacao.ComandoPulverizacaoEspecifico
{
    using Solribex.Maquina.Controladores.Mensagens.Controladores;

    /// <summary>Sets the litres now in the tank of a spraying controller.</summary>
    public class ComandoAbastecerTanque(IdentidadeDispositivo identidadeDispositivo, IdentidadeDispositivoControlando identidadeDispositivoControlando, float litros)
        : IComando<AvisosControlador>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeDispositivoControlando IdentidadeDispositivoControlando { get; } = identidadeDispositivoControlando;

        public float Litros { get; } = litros;
    }
}
