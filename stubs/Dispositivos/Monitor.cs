// Stand-in for the host terminal's device monitor, electronics status and map layers of working devices; not this project's code.
using System.Collections.ObjectModel;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados
{
    /// <summary>A sensor: its application and its number within it.</summary>
    public partial record IdentidadeSensor(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, ushort Valor);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores
{
    public static partial class FabricaIdentidadeSensorPulverizacao
    {
        public static IdentidadeSensor ErroDosePorcentagem { get; } = new(IdentidadeTipoAplicacao.Pulverizacao, 2);
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao
{
    public partial record IdentidadeDispositivoTrabalhandoPorAplicacao(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeTipoAplicacao IdentidadeTipoAplicacao);

    /// <summary>A map layer of a working device: visible or not, painted with a legend.</summary>
    public partial class ColecaoMapa
    {
        public LegendWithPaint? Legenda { get; set; }

        public bool Visivel { get; set; } = true;
    }

    public partial class ColecaoTelemetriaContinua : ColecaoMapa
    {
        /// <summary>Whether the legend is applied per section.</summary>
        public bool LegendaSecao { get; set; }

        public IdentidadeSensor? IdentidadeSensor { get; set; }
    }

    /// <summary>A device working for an application, as the map shows it.</summary>
    public partial class DispositivoTrabalhandoPorAplicacao(IdentidadeDispositivoTrabalhandoPorAplicacao identidade)
    {
        public IdentidadeDispositivoTrabalhandoPorAplicacao Identidade { get; } = identidade;

        public bool Visivel { get; set; } = true;

        public ColecaoMapa ColecaoApontamentoAlarme { get; } = new();

        public ColecaoMapa ColecaoApontamentoAlarmeResumido { get; } = new();

        public ColecaoTelemetriaContinua ColecaoTelemetriaContinua { get; } = new();
    }
}

namespace Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao
{
    public partial class MonitorDispositivosTrabalhandoPorAplicacao
    {
        public ObservableCollection<DispositivoTrabalhandoPorAplicacao> DispositivosTrabalhandoPorAplicacao { get; } = [];
    }

    /// <summary>Watches the initialised controllers: one working device each, until stopped.</summary>
    public partial class MonitorDispositivos
    {
        public MonitorDispositivosTrabalhandoPorAplicacao MonitorDispositivosTrabalhandoPorAplicacao { get; } = new();

        public void Iniciar(IEnumerable<ModeloAplicacaoControladorBase> controladores)
        {
            var dispositivos = MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao;
            dispositivos.Clear();
            foreach (var c in controladores.Where(c => c.Controlador is not null))
                dispositivos.Add(new(new(c.Controlador!.Identidade.IdentidadeDispositivo, c.Tipo.IdentidadeTipoAplicacao)));
            Console.WriteLine($"[Monitor de dispositivos] iniciado, {dispositivos.Count} dispositivo(s)");
        }

        public void Parar()
        {
            MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.Clear();
            Console.WriteLine("[Monitor de dispositivos] parado");
        }
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao
{
    /// <summary>Tells when the device's electronics switch off.</summary>
    public partial class ServicoStatusEletronica
    {
        public event EventHandler? EletronicaDesligada;

        public void Desligar()
        {
            Console.WriteLine("[Eletrônica] desligada");
            EletronicaDesligada?.Invoke(this, EventArgs.Empty);
        }
    }
}
