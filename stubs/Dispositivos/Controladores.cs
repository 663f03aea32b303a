// Stand-in for the host terminal's controller models (spraying H-bridge and transistor, vehicle guided and none); not this project's code.
using System.Windows.Input;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View;
using Solribex.Terminal;

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores
{
    /// <summary>What a controller reports: on/off, section cut, each section's state, its position.</summary>
    public partial class StatusControlador(int secoes)
    {
        public bool Status { get; set; }

        public bool CorteSecao { get; set; }

        /// <summary>Each section on (true) or off.</summary>
        public bool[] Secoes { get; } = Enumerable.Repeat(true, secoes).ToArray();

        /// <summary>Each section's own cut on (true) or off.</summary>
        public bool[] CortesSecoes { get; } = new bool[secoes];

        public Position2D Posicao { get; set; }
    }

    /// <summary>A controller found on the device, with its status.</summary>
    public partial class Controlador(IdentidadeDispositivoControlando identidade, int secoes)
    {
        public IdentidadeDispositivoControlando Identidade { get; } = identidade;

        public StatusControlador StatusControlador { get; } = new(secoes);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.Indicadores
{
    public partial class IndicadoresPulverizacao
    {
        /// <summary>Litres now in the tank; null when never filled.</summary>
        public float? QuantidadedeAbastecimento { get; set; }
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao
{
    /// <summary>
    /// One controller of the device: null <see cref="Controlador"/> until initialised; keeps its status
    /// and prints one line for each command it receives.
    /// </summary>
    public abstract partial class ModeloAplicacaoControladorBase
    {
        protected ModeloAplicacaoControladorBase(Armazem armazem, IdentidadeTipoControlador tipo, string nome)
        {
            Armazem = armazem;
            Tipo = tipo;
            Nome = nome;
            ComandoAlterarStatus = new SynchronizedCommand(() => DefinirStatus(!(Controlador?.StatusControlador.Status ?? false)));
            ComandoAlterarCorteSecao = new SynchronizedCommand(() => DefinirCorteSecao(!(Controlador?.StatusControlador.CorteSecao ?? false)));
            armazem.NivelTanqueAlterado += () => PropertyChanged?.Invoke(this, new("Indicadores"));
        }

        protected Armazem Armazem { get; }

        public IdentidadeTipoControlador Tipo { get; }

        public string Nome { get; }

        public Controlador? Controlador { get; private set; }

        /// <summary>True between <see cref="Inicializar"/> and <see cref="Finalizar"/>.</summary>
        public bool Inicializado { get; private set; }

        public ICommand ComandoAlterarStatus { get; }

        public ICommand ComandoAlterarCorteSecao { get; }

        protected virtual int Secoes => 1;

        public virtual void Inicializar(SessaoDoDispositivo sessao)
        {
            Controlador ??= new Controlador(new IdentidadeDispositivoControlando(sessao.Identidade.IdentidadeDispositivo, Tipo), Secoes);
            Inicializado = true;
            Escrever($"inicializado, {Controlador.StatusControlador.Secoes.Length} seção(ões)");
        }

        public void Finalizar()
        {
            if (Controlador is not null)
                Controlador.StatusControlador.Status = false;
            Inicializado = false;
            Escrever("finalizado");
        }

        public void DefinirStatus(bool ligado) => Alterar("status", s => s.Status = ligado, ligado);

        public void DefinirCorteSecao(bool ligado) => Alterar("corte por seção", s => s.CorteSecao = ligado, ligado);

        public void AlterarStatusSecao(int secao) => Alterar($"seção {secao}", s => s.Secoes[secao] = !s.Secoes[secao], null);

        public void AlterarCorteSecaoSecao(int secao) => Alterar($"corte da seção {secao}", s => s.CortesSecoes[secao] = !s.CortesSecoes[secao], null);

        private void Alterar(string oque, Action<StatusControlador> acao, bool? ligado)
        {
            if (Controlador is null)
            {
                Escrever($"{oque}: ignorado, não inicializado");
                return;
            }
            acao(Controlador.StatusControlador);
            Escrever($"{oque} {(ligado ?? true ? "ligado" : "desligado")}");
        }

        protected void Escrever(string texto) => Console.WriteLine($"[{Nome}] {texto}");
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao
{
    /// <summary>A spraying controller: keeps the theoretical dose and the telemetry time it is sent.</summary>
    public abstract partial class ModeloAplicacaoControladorPulverizacao(Armazem armazem, IdentidadeTipoControladorPulverizacao tipo, string nome)
        : ModeloAplicacaoControladorBase(armazem, new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Pulverizacao, (ushort)tipo), nome)
    {
        public float? DoseTeorica { get; private set; }

        public float? TimeTelemetria { get; private set; }

        /// <summary>The tank level as the store keeps it.</summary>
        public IndicadoresPulverizacao Indicadores => new()
        {
            QuantidadedeAbastecimento = Armazem.NivelTanque.TryGetValue(tipo, out var litros) ? litros : null,
        };

        protected override int Secoes => Armazem.ControladoresPulverizacao.TryGetValue(tipo, out var p) && p.LargurasSecoes.Length > 0 ? p.LargurasSecoes.Length : 1;

        public AvisosControlador DefinirDoseTeorica(float dose) => Definir("dose teórica", dose, () => DoseTeorica = dose);

        public AvisosControlador DefinirTimeTelemetria(float tempo) => Definir("tempo de telemetria", tempo, () => TimeTelemetria = tempo);

        private AvisosControlador Definir(string oque, float valor, Action guardar)
        {
            if (!Inicializado)
            {
                Escrever($"{oque} {valor}: recusado, não inicializado");
                return AvisosControlador.ControladorNaoInicializado;
            }
            guardar();
            Escrever($"{oque} {valor}");
            return AvisosControlador.Sucesso;
        }
    }

    public partial class ModeloAplicacaoControladorPulverizacaoPonteH(Armazem armazem)
        : ModeloAplicacaoControladorPulverizacao(armazem, IdentidadeTipoControladorPulverizacao.PulverizacaoPonteH, "Pulverização ponte H");

    public partial class ModeloAplicacaoControladorPulverizacaoTransistor(Armazem armazem)
        : ModeloAplicacaoControladorPulverizacao(armazem, IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor, "Pulverização transistor")
    {
        public IndicadoresPulverizacao IndicadoresParaTela => Indicadores;
    }
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador
{
    public abstract partial class ModeloAplicacaoControladorVeiculo(Armazem armazem, IdentidadeTipoControladorVeiculo tipo, string nome)
        : ModeloAplicacaoControladorBase(armazem, new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Veiculo, (ushort)tipo), nome)
    {
        protected override int Secoes => Armazem.ControladoresVeiculo.TryGetValue(tipo, out var p) && p.LargurasSecoes.Length > 0 ? p.LargurasSecoes.Length : 1;
    }

    public partial class ModeloAplicacaoControladorVeiculoNenhum(Armazem armazem)
        : ModeloAplicacaoControladorVeiculo(armazem, IdentidadeTipoControladorVeiculo.VeiculoNenhum, "Veículo nenhum");
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Veiculo.ModeloAplicacaoControlador.VeiculoGuia
{
    /// <summary>The guided vehicle: knows the session's job, keeps point A, imports boundary and guide lines into the job.</summary>
    public partial class ModeloAplicacaoControladorVeiculoGuia : ModeloAplicacaoControladorVeiculo
    {
        public ModeloAplicacaoControladorVeiculoGuia(Armazem armazem) : base(armazem, IdentidadeTipoControladorVeiculo.VeiculoGuia, "Veículo guia")
        {
            ComandoImportarBordadura = new SynchronizedCommand(p => Importar("bordadura", t => t.Bordadura = (GeoPolygon2D)p!));
            ComandoImportarLinhas = new SynchronizedCommand(p => Importar("linhas", t => t.Linhas = (GeoPolyLine2D[])p!));
        }

        /// <summary>The job of the session the vehicle was initialised with.</summary>
        public Trabalho? TrabalhoSelecionado { get; private set; }

        public Position2D PontoA { get; set; }

        public ICommand ComandoImportarBordadura { get; }

        public ICommand ComandoImportarLinhas { get; }

        public override void Inicializar(SessaoDoDispositivo sessao)
        {
            TrabalhoSelecionado = Armazem.Trabalhos.FirstOrDefault(t => t.Identidade == sessao.Comando.IdentidadeTrabalho);
            base.Inicializar(sessao);
        }

        private Task Importar(string oque, Action<Trabalho> guardar)
        {
            if (TrabalhoSelecionado is null)
                Escrever($"importar {oque}: ignorado, sem trabalho");
            else
            {
                guardar(TrabalhoSelecionado);
                Escrever($"{oque} importada(s) no trabalho {TrabalhoSelecionado.Nome}");
            }
            return Task.CompletedTask;
        }
    }
}
