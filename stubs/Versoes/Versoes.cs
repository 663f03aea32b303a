// Stand-in for the host terminal's clients, spreader parameters and the controller members that screens from other versions name; not this project's code.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Sensores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Terminal;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados
{
    public record Cliente(Guid Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes
{
    public enum AvisosCliente { Nulo = 0, ClienteNaoEncontrado }

    public class ObterCliente(IdentidadeDispositivo identidadeDispositivo, Guid? identidadeCliente) : IConsulta<Cliente, AvisosCliente>
    {
        public Guid? IdentidadeCliente { get; } = identidadeCliente;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    public partial record IdentidadeAplicativo
    {
        /// <summary>No application (0).</summary>
        public IdentidadeAplicativo() : this(0) { }
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos
{
    public class ParametrosAplicativoSpreader;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores
{
    public partial class IndicadoresPulverizacao
    {
        /// <summary>The litres now in the tank, under the older name.</summary>
        public float? NivelTanqueAtual => QuantidadedeAbastecimento;
    }
}

namespace Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao
{
    /// <summary>The working device the user selected, with its job.</summary>
    public partial class DispositivoTrabalhando
    {
        public Trabalho? Trabalho { get; set; }
    }

    public partial class MonitorDispositivosTrabalhando
    {
        public DispositivoTrabalhando? Selecionado { get; set; }
    }

    public partial class MonitorDispositivos
    {
        public MonitorDispositivosTrabalhando MonitorDispositivosTrabalhando { get; } = new();
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao
{
    public abstract partial class ModeloAplicacaoControladorBase : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>Raised with Indicadores when the tank level changes.</summary>
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>The alarms of this controller's application in the session's job: those stored, then each one recorded.</summary>
        public ObservableCollection<ApontamentoAlarme> ListaApontamentoAlarmes => field ??= Acompanhar(Armazem.Alarmes, a => a.Identidade.IdentidadeTrabalhoPorAplicacao,
            (b, add) => [b.RegisterEventHandler<ApontamentoAlarmeAlterada<SensoresPulverizacao>>((e, _) => add(e.ApontamentoAlarme)),
                         b.RegisterEventHandler<ApontamentoAlarmeAlterada<SensoresVeiculo>>((e, _) => add(e.ApontamentoAlarme))]);

        public ObservableCollection<ApontamentoAlarmeResumido> ListaApontamentoAlarmesResumido => field ??= Acompanhar(Armazem.AlarmesResumidos, a => a.Identidade.IdentidadeTrabalhoPorAplicacao,
            (b, add) => [b.RegisterEventHandler<ApontamentoAlarmeResumidoAlterada<SensoresPulverizacao>>((e, _) => add(e.ApontamentoAlarmeResumido)),
                         b.RegisterEventHandler<ApontamentoAlarmeResumidoAlterada<SensoresVeiculo>>((e, _) => add(e.ApontamentoAlarmeResumido))]);

        private ObservableCollection<T> Acompanhar<T>(IEnumerable<T> guardados, Func<T, IdentidadeTrabalhoPorAplicacao> de, Func<Bus, Func<T, Task>, IDisposable[]> assinar)
        {
            bool Meu(T a) => de(a) == new IdentidadeTrabalhoPorAplicacao(Armazem.Sessao?.Comando.IdentidadeTrabalho!, Tipo.IdentidadeTipoAplicacao);
            var lista = new ObservableCollection<T>(guardados.Where(Meu));
            assinar(Armazem.Bus, a =>
            {
                if (Meu(a))
                    lista.Add(a);
                return Task.CompletedTask;
            });
            return lista;
        }
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao
{
    public abstract partial class ModeloAplicacaoControladorPulverizacao
    {
        private IdentidadeTipoControladorPulverizacao TipoPulverizacao => (IdentidadeTipoControladorPulverizacao)Tipo.Valor;

        /// <summary>This controller on the terminal's device.</summary>
        public IdentidadeDispositivoControlando Identidade => new(Armazem.Dispositivo, Tipo);

        /// <summary>The device's open session.</summary>
        public SessaoDoDispositivo? SessaoDoDispositivo => Armazem.Sessao;

        /// <summary>The controller record's parameters (empty when there is no record).</summary>
        public ParametroTipoAplicacaoPulverizacao Parametros => Armazem.ControladoresPulverizacao.GetValueOrDefault(TipoPulverizacao) ?? new();

        public ICommand ComandoAlteraParametroPulverizacao => field ??= new SynchronizedCommand(() => Escrever("parâmetros de pulverização enviados"));
    }
}

namespace Solribex.Terminal
{
    public partial class Armazem
    {
        public List<Cliente> Clientes { get; } = [];
    }

    public class ServicoClientes : IServicoTerminal
    {
        public void Registrar(HostTerminal host)
        {
            var armazem = host.Armazem;
            host.Bus.Handle<ObterCliente, Result<Cliente, AvisosCliente>>(m =>
                armazem.Clientes.FirstOrDefault(c => c.Identidade == m.IdentidadeCliente) is { } cliente
                    ? Result<Cliente, AvisosCliente>.Sucesso(cliente)
                    : Result<Cliente, AvisosCliente>.Falha(AvisosCliente.ClienteNaoEncontrado));
        }
    }
}
