/*
 * Backs the sprayer home screen. It loads the device serial number and a version string, and once
 * the device session is known it also loads the operator, vehicle, job and controller-type names
 * that the view binds to. It exposes commands that push other screens through the navigation
 * controller. The constructor starts the loaders before any session identity exists, so they
 * mostly fall back or return early. OnRunStarting then reads the current device session, stores
 * its identity and job id, and reruns the name loaders. The session identity and idTrabalho are
 * shared state: the job commands read and replace idTrabalho, and the navigation command writes it
 * back into the session before opening the selector options screen.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer
{
    /// <summary>
    /// Representa a tela inicial do app sprayer.
    /// </summary>
    public class ModeloApresentacaoTelaInicialSprayer : PresentationModelBase<Void, Void>
    {
        #region Constructor        

        /// <summary>
        /// Initializes a new instance of the <see cref="ModeloApresentacaoTelaInicialSprayer" /> class.
        /// </summary>
        /// <param name="bus">The bus.</param>
        /// <param name="synchronizationContext"></param>
        /// <param name="navigationController">The navigation controller.</param>
        /// <param name="fabricaTelaGerenciarTrabalho">The fabrica.</param>
        /// <param name="fabricaApresentacaoOpcoesSeletorSprayer"></param>
        /// <param name="fabricaApresentacaoTelaSelecaoMenuRelatorio"></param>
        /// <param name="fabricaApresentacaoConfiguracaoAplicativo">O fabrica de aplicativo sprayer.</param>
        /// <param name="fabricaApresentacaoTelaSelecaoMenuConfiguracao"></param>
        public ModeloApresentacaoTelaInicialSprayer(
            Bus bus,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.IdentidadeTrabalho, Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho,
            Factory<PresenterBase<ModeloApresentacaoOpcoesSeletorSprayer, Void, Void>> fabricaApresentacaoOpcoesSeletorSprayer,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuRelatorio, Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados.IdentidadeTrabalho, Void>> fabricaApresentacaoTelaSelecaoMenuRelatorio,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoAplicativoSprayer, Void, Void>> fabricaApresentacaoConfiguracaoAplicativo,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeConfiguracaoAplicativoSprayer, Void>> fabricaApresentacaoTelaSelecaoMenuConfiguracao
            )
        {
            // Dependencies are stored before the loaders below are called, because
            // GetNumeroDeSerieDispositivo sends on the bus before its first await and the other
            // loaders also read these fields.
            this.bus = bus;
            this.synchronizationContext = synchronizationContext;
            this.navigationController = navigationController;
            this.fabricaTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho;
            this.fabricaApresentacaoOpcoesSeletorSprayer = fabricaApresentacaoOpcoesSeletorSprayer;
            this.fabricaApresentacaoTelaSelecaoMenuConfiguracao = fabricaApresentacaoTelaSelecaoMenuConfiguracao;
            this.fabricaApresentacaoTelaSelecaoMenuRelatorio = fabricaApresentacaoTelaSelecaoMenuRelatorio;
            this.fabricaApresentacaoConfiguracaoAplicativo = fabricaApresentacaoConfiguracaoAplicativo;

            // These three calls are not awaited, and the two async void loaders return at their
            // first await, so the commands below are assigned while bus queries may still be
            // pending. Here identidadeSessaoDoDispositivo is still null, so ObterStrings only sets
            // NomeDoTrabalho to the no-job text and leaves the operator, vehicle and application
            // names unset.
            GetNumeroDeSerieDispositivo();
            GetInformacaoVersao();
            ObterStrings();

            // Each bindable command wraps one of the private Task methods in the Task Botões
            // region; note that BtnDadosTrabalho runs the report flow in TaskBtnRelatorio.
            BtnVoltar = new SynchronizedCommand(TaskBtnVoltar);
            BtnNavegacao = new SynchronizedCommand(TaskBtnNavegacao);
            BtnGerenciar = new SynchronizedCommand(TaskBtnGerenciar);
            BtnConfiguracao = new SynchronizedCommand(TaskBtnConfiguracao);
            ComandoSelecionarTrabalho = new SynchronizedCommand(TaskComandoSelecionarTrabalho);
            BtnDadosTrabalho = new SynchronizedCommand(TaskBtnRelatorio);
        }
        #endregion

        /// <summary>
        /// Ocorre quando a saída está iniciando.
        /// </summary>
        /// <param name="input">O input.</param>
        protected override async Task OnRunStarting(Void input)
        {
            // The session is looked up only while no identity is stored. Once one is, later runs
            // keep the cached identity and job id and also skip the name refresh at the end.
            if (identidadeSessaoDoDispositivo != null)
            {
                return;
            }
            // This is the parameterless form of the query; the other session lookups in this class
            // pass the device and session identity cached here.
            var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nulo)
            {
                // The session identity and the job id from its command are cached only when a
                // value comes back with no warning. Otherwise both stay null and the name loaders
                // fall back to their empty cases.
                identidadeSessaoDoDispositivo = sessaoDoDispositivo!.Identidade;
                idTrabalho = sessaoDoDispositivo!.Comando.IdentidadeTrabalho;
            }
            // Reruns the name loaders now that the session identity may be set. ObterStrings is
            // async void, so OnRunStarting completes without waiting for the names to load.
            ObterStrings();
        }

        #region Fields ids

        /// <summary>
        /// Injected dependencies, kept for the lifetime of the screen; each factory's Create is
        /// called once per push, inside the command that opens that screen.
        /// </summary>
        private readonly Bus bus;
        private readonly SynchronizationContext synchronizationContext;
        private readonly NavigationController navigationController;
        private readonly Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoOpcoesSeletorSprayer, Void, Void>> fabricaApresentacaoOpcoesSeletorSprayer;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoTelaSelecaoMenuRelatorio;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoAplicativoSprayer, Void, Void>> fabricaApresentacaoConfiguracaoAplicativo;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeConfiguracaoAplicativoSprayer, Void>> fabricaApresentacaoTelaSelecaoMenuConfiguracao;
        /// <summary>
        /// Session identity read in OnRunStarting and null until then; the name loaders and
        /// TaskBtnNavegacao check it and return or fall back while it is null.
        /// </summary>
        private IdentidadeSessaoDoDispositivo? identidadeSessaoDoDispositivo;
        /// <summary>
        /// Current job id, first taken from the session command and later replaced by the job
        /// management screen's result; null means no job is chosen.
        /// </summary>
        private IdentidadeTrabalho? idTrabalho;
        /// <summary>
        /// Filled through the out argument of TryGetValue in GetNumeroDeSerieDispositivo, so it
        /// holds whatever the query produced even when the warning check fails.
        /// </summary>
        private NumeroSerieDoDispositivo? numeroSerieDoDispositivo;
        /// <summary>
        /// Controller-type identity taken from the device application's default configuration in
        /// ObterNomeDoAplicativo and passed to the configuration menu; until that loader reaches
        /// the cast it holds the enum's default value.
        /// </summary>
        private IdentidadeConfiguracaoAplicativoSprayer identidadeConfiguracaoPadrao;
        #endregion

        #region Properties

        /// <summary>
        /// Backing field for BtnVoltar; the getter uses the null-forgiving operator because the
        /// constructor assigns every command property.
        /// </summary>
        private ICommand? btnVoltar;

        /// <summary>
        /// Obtém o Botão Voltar
        /// </summary>
        public ICommand BtnVoltar
        {
            get { return btnVoltar!; }
            set
            {
                // The Equals check skips the PropertyChanged notification when the same command
                // instance is assigned again; each command property below follows this pattern.
                if (Equals(btnVoltar, value)) return;
                btnVoltar = value;
                OnPropertyChanged();
            }
        }

        private ICommand? btnNavegacao;
        /// <summary>
        /// Carrega o comando que chama navegação
        /// </summary>
        public ICommand BtnNavegacao
        {
            get { return btnNavegacao!; }
            set
            {
                if (Equals(btnNavegacao, value)) return;
                btnNavegacao = value;
                OnPropertyChanged();
            }
        }

        private ICommand? btnGerenciar;
        /// <summary>
        /// Carrega o comando que o botão considerar para gerenciar
        /// </summary>
        public ICommand BtnGerenciar
        {
            get { return btnGerenciar!; }
            set
            {
                if (Equals(btnGerenciar, value)) return;
                btnGerenciar = value;
                OnPropertyChanged();
            }
        }

        private ICommand? btnConfiguracao;
        /// <summary>
        /// Carrega o comando que o botão considerar para configuração
        /// </summary>
        public ICommand BtnConfiguracao
        {
            get { return btnConfiguracao!; }
            set
            {
                if (Equals(btnConfiguracao, value)) return;
                btnConfiguracao = value;
                OnPropertyChanged();
            }
        }

        private ICommand? btnDadosTrabalho;
        /// <summary>
        /// Carrega o comando que o botão considerar para dados do trabalho
        /// </summary>
        public ICommand BtnDadosTrabalho
        {
            get { return btnDadosTrabalho!; }
            set
            {
                if (Equals(btnDadosTrabalho, value)) return;
                btnDadosTrabalho = value;
                OnPropertyChanged();
            }
        }

        private ICommand? comandoSelecionarTrabalho;
        /// <summary>
        /// Obtém Comando para seleção do Trabalho.
        /// </summary>
        public ICommand ComandoSelecionarTrabalho
        {
            get { return comandoSelecionarTrabalho!; }
            set
            {
                if (Equals(comandoSelecionarTrabalho, value)) return;
                comandoSelecionarTrabalho = value;
                OnPropertyChanged();
            }
        }
        private string? nomeOperador;
        /// <summary>
        /// Obtém o nome do operador
        /// </summary>
        public string? NomeOperador
        {
            get => nomeOperador;
            set
            {
                // Ordinal comparison means only an exact change of text, including case, raises
                // PropertyChanged; the other string properties use the same rule.
                if (string.Equals(nomeOperador, value, StringComparison.Ordinal)) return;
                nomeOperador = value;
                OnPropertyChanged();
            }
        }

        private string? nomeTrabalho;
        /// <summary>
        /// Obtém o nome do Trabalho
        /// </summary>
        public string? NomeDoTrabalho
        {
            get => nomeTrabalho;
            set
            {
                if (string.Equals(nomeTrabalho, value, StringComparison.Ordinal)) return;
                nomeTrabalho = value;
                OnPropertyChanged();
            }
        }

        private string? nomeVeiculo;
        /// <summary>
        /// Obtém o nome do veiculo
        /// </summary>
        public string? NomeVeiculo
        {
            get => nomeVeiculo;
            set
            {
                if (string.Equals(nomeVeiculo, value, StringComparison.Ordinal)) return;
                nomeVeiculo = value;
                OnPropertyChanged();
            }
        }

        private string? nomeAplicativo;
        /// <summary>
        /// Obtém o nome do aplicativo
        /// </summary>
        public string? NomeDoAplicativo
        {
            get => nomeAplicativo;
            set
            {
                if (string.Equals(nomeAplicativo, value, StringComparison.Ordinal)) return;
                nomeAplicativo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty and is replaced only when the serial number query returns a value with no
        /// warning.
        /// </summary>
        private string numeroSerieDispositivo = string.Empty;

        /// <summary>
        /// Obtém o número de serie do dispositivo.
        /// </summary>
        /// <value>
        /// The number série dispositivo.
        /// </value>
        public string NumeroSerieDispositivo
        {
            get => numeroSerieDispositivo;
            // The setter is private; the value is written only by GetNumeroDeSerieDispositivo.
            private set
            {
                if (string.Equals(numeroSerieDispositivo, value, StringComparison.Ordinal)) return;
                numeroSerieDispositivo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the text built by GetInformacaoVersao during construction.
        /// </summary>
        private string versionInfo = string.Empty;

        /// <summary>
        /// Obtém a versão do Solribex Controller Sprayer.
        /// </summary>
        public string VersionInfo
        {
            get => versionInfo;
            private set
            {
                if (string.Equals(versionInfo, value, StringComparison.Ordinal)) return;
                versionInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts false. ObterNomeDoAplicativo sets it to true for the four recognised controller
        /// types and to false in its fallback.
        /// </summary>
        private bool isAplicativoEnabled = false;
        /// <summary>
        /// Habilita o botão aplicativo
        /// </summary>
        public bool IsAplicativoEnabled
        {
            get => isAplicativoEnabled;
            set
            {
                if (isAplicativoEnabled == value) return;
                isAplicativoEnabled = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Task Obter's
        /// <summary>
        /// Obtém o nome do Trabalho.
        /// </summary>
        private async Task ObterNomeDoTrabalho()
        {
            // Without both a session and a job id there is nothing to look up, so the placeholder
            // is assigned directly; this is the case reached from the constructor.
            if (identidadeSessaoDoDispositivo == null || idTrabalho == null)
            {
                NomeDoTrabalho = "Sem trabalho";
                return;
            }

            // The job is looked up under the session's device identity. If the query fails or
            // returns a warning, the previous job name is left unchanged.
            var consultaTrabalho = await bus.Send(new ObterTrabalho(identidadeSessaoDoDispositivo.IdentidadeDispositivo, idTrabalho)).WithSync();
            if (consultaTrabalho.TryGetValue(out var trabalho, out var avisosTrabalhoDados) && avisosTrabalhoDados == AvisosTrabalho.Nulo)
            {
                // SynchronizationContext.Send runs the setter on the context's thread and blocks
                // until it finishes, so PropertyChanged is raised there.
                synchronizationContext.Send(_ => NomeDoTrabalho = trabalho.Nome, null);
            }
        }

        /// <summary>
        /// Obtém as strings para Nome do Operador, Veiculo e trabalho.
        /// </summary>
#pragma warning disable S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        private async void ObterStrings()
#pragma warning restore S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        {
            // The three loaders run one after another, not in parallel. The controller-type lookup
            // comes last, and that lookup may push the configuration screen.
            await ObterNomeOperadorVeiculo().WithSync();
            await ObterNomeDoTrabalho().WithSync();
            await ObterNomeDoAplicativo().WithSync();
        }

        /// <summary>
        /// Obtém as strings para Nome do Aplicativo.
        /// </summary>
        private async Task ObterNomeDoAplicativo()
        {
            // Without a session nothing is loaded, and NomeDoAplicativo and IsAplicativoEnabled
            // keep their current values.
            if (identidadeSessaoDoDispositivo == null)
            {
                return;
            }

            // ObterOuInicializar receives the device identity in both identity arguments. When it
            // yields no device application or a warning, the method ends without changing the name
            // or pushing any screen.
            var result = await Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.DispositivosAplicativo.RepositorioDispositivoAplicativoSprayer.ObterOuInicializar(bus, identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo.IdentidadeDispositivo, CancellationToken.None).WithSync();
            if (result.TryGetValue(out var dispositivoAplicativo, out var avisos) && avisos == AvisosDispositivoAplicativo.Nulo)
            {
                // The default configuration stored on the device application is the key. The
                // query's warning is discarded, so any returned value is accepted.
                var consultaConfigAplicativo = await bus.Send(new ObterConfiguracaoAplicativo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, dispositivoAplicativo.ConfiguracaoPadrao!)).WithSync();
                if (consultaConfigAplicativo.TryGetValue(out var configuracao, out _))
                {
                    // This name is provisional: the switch below overwrites it for the four known
                    // controller types, and the fallback after the block overwrites it otherwise.
                    NomeDoAplicativo = configuracao.Nome;

                    // Valor is cast to the sprayer controller enum and kept in
                    // identidadeConfiguracaoPadrao for the configuration button.
                    identidadeConfiguracaoPadrao = (IdentidadeConfiguracaoAplicativoSprayer)dispositivoAplicativo.ConfiguracaoPadrao!.Valor;
                    // Stays true unless one of the four cases below matches; true means a
                    // controller type still has to be chosen.
                    bool isConfigurationActive = true;
                    // Each recognised type maps to its own resource text and enables the
                    // application button; for example, Multiponto shows
                    // ConfiguracaoTransistorGuia. Any other value reaches the fallback below.
                    switch (identidadeConfiguracaoPadrao)
                    {
                        case IdentidadeConfiguracaoAplicativoSprayer.PontaHGuia:
                            NomeDoAplicativo = Resources.PulvAplicativo.ConfiguracaoPonteHGuia;
                            IsAplicativoEnabled = true;
                            isConfigurationActive = false;
                            break;
                        case IdentidadeConfiguracaoAplicativoSprayer.Multiponto:
                            NomeDoAplicativo = Resources.PulvAplicativo.ConfiguracaoTransistorGuia;
                            IsAplicativoEnabled = true;
                            isConfigurationActive = false;
                            break;
                        case IdentidadeConfiguracaoAplicativoSprayer.PontaH3D:
                            NomeDoAplicativo = Resources.PulvAplicativo.ConfiguracaoPonteHGuia3D;
                            IsAplicativoEnabled = true;
                            isConfigurationActive = false;
                            break;
                        case IdentidadeConfiguracaoAplicativoSprayer.MultipontoCortes:
                            NomeDoAplicativo = Resources.PulvAplicativo.ConfiguracaoTransistorGuia3D;
                            IsAplicativoEnabled = true;
                            isConfigurationActive = false;
                            break;
                    }

                    // A recognised type ends the method here. The fallback therefore runs only for
                    // an unrecognised type or when the configuration query returns no value.
                    if (!isConfigurationActive)
                    {
                        return;
                    }
                }
                // Fallback: the prompt text is shown, the application button is disabled, and the
                // configuration screen is pushed so a controller type can be chosen.
                NomeDoAplicativo = "Selecione Tipo de Controlador";
                IsAplicativoEnabled = false;

                // The push runs through Send with an async lambda. Send returns once that lambda
                // reaches its first incomplete await, so this method does not wait for the pushed
                // screen to close.
                synchronizationContext.Send(async _ =>
                {
                    await navigationController.PushAsync<ModeloApresentacaoConfiguracaoAplicativoSprayer>(fabricaApresentacaoConfiguracaoAplicativo.Create()).WithSync();
                }, default);
            }
        }
        #endregion

        #region Task Botões

        /// <summary>
        /// Volta para a tela anterior
        /// </summary>
        private async Task TaskBtnVoltar()
        {
            // Pops this screen off the navigation stack; TaskBtnGerenciar does the same.
            await navigationController.PopAsync(this).WithSync();
        }


        /// <summary>
        /// Obtém o nome do operador e veículo
        /// </summary>
        private async Task ObterNomeOperadorVeiculo()
        {
            // Without a session no lookup is made, and the operator and vehicle names stay as they
            // are.
            if (identidadeSessaoDoDispositivo == null)
            {
                return;
            }

            // The session is read again by device and session identity, so the operator and
            // vehicle ids come from its current command rather than from the state seen in
            // OnRunStarting.
            var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo)).WithSync();
            if (retornoSessaoIniciada.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nulo)
            {
                // Each lookup is skipped when its id is null in the session command. The operator
                // and vehicle are queried independently, so a failed operator lookup does not stop
                // the vehicle lookup.
                if (sessaoDoDispositivo!.Comando.IdentidadeOperador != null)
                {
                    var consultaOperador = await bus.Send(new Maquina.Mensagens.ModuloCapacidade.Operadores.ObterOperador(identidadeSessaoDoDispositivo.IdentidadeDispositivo, sessaoDoDispositivo.Comando.IdentidadeOperador)).WithSync();
                    if (consultaOperador.TryGetValue(out var operador, out var avisosOperador) && avisosOperador == Maquina.Mensagens.ModuloCapacidade.Operadores.AvisosOperador.Nulo)
                    {
                        // The name is set through the synchronization context, as for the job
                        // name, so PropertyChanged is raised on the context's thread.
                        synchronizationContext.Send(_ => NomeOperador = operador.Nome, default);
                    }
                }

                if (sessaoDoDispositivo!.Comando.IdentidadeVeiculo != null)
                {
                    var consultaVeiculo = await bus.Send(new Maquina.Mensagens.ModuloCapacidade.Veiculos.ObterVeiculo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, sessaoDoDispositivo.Comando.IdentidadeVeiculo)).WithSync();
                    if (consultaVeiculo.TryGetValue(out var veiculo, out var avisosVeiculo) && avisosVeiculo == Maquina.Mensagens.ModuloCapacidade.Veiculos.AvisosVeiculo.Nulo)
                    {
                        synchronizationContext.Send(_ => NomeVeiculo = veiculo.Nome, default);
                    }
                }
            }
        }

        /// <summary>
        /// Seleciona ou Gerencia o trabalho
        /// </summary>
        private async Task TaskComandoSelecionarTrabalho()
        {
            // The job management screen is pushed with the current job id as input, and its result
            // is awaited. A null result or the same id leaves idTrabalho and the displayed name
            // unchanged.
            var idNovo = await navigationController.PushAsync<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho?, IdentidadeTrabalho?>(fabricaTelaGerenciarTrabalho.Create(), idTrabalho).WithSync();
            if (idNovo != null && idNovo != idTrabalho)
            {
                // Only the local field is replaced here; this command does not write the job into
                // the session command, which TaskBtnNavegacao does.
                idTrabalho = idNovo;
                await ObterNomeDoTrabalho().WithSync();
            }
        }

        /// <summary>
        /// Tasks the BTN navegacao.
        /// </summary>
#pragma warning disable S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        private async Task TaskBtnNavegacao()
#pragma warning restore S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        {
            // Navigation needs a session to update, so nothing happens until OnRunStarting has
            // found one.
            if (identidadeSessaoDoDispositivo == null) return;

            // With no job yet, the job management screen is shown first, and a null result aborts
            // navigation. Example: idTrabalho is null and the screen returns job J, so idTrabalho
            // becomes J, its name is loaded, and the session is updated below.
            if (idTrabalho == null)
            {
                idTrabalho = await navigationController.PushAsync<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho?, IdentidadeTrabalho?>(fabricaTelaGerenciarTrabalho.Create(), idTrabalho).WithSync();
                if (idTrabalho == null)
                {
                    return;
                }
                await ObterNomeDoTrabalho().WithSync();
            }

            // The session is reread so its command is current. Then its job id is replaced, and
            // the whole command is sent back with AlterarComandoSessaoDoDispositivo.
            var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo)).WithSync();
            if (retornoSessaoIniciada.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nulo)
            {
                sessaoDoDispositivo!.Comando.IdentidadeTrabalho = idTrabalho;
                var cmd = new AlterarComandoSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, sessaoDoDispositivo.Identidade, sessaoDoDispositivo!.Comando);
                var resultado = await bus.Send(cmd).WithSync();
                // The selector options screen is pushed only when the update reports no warning.
                // On any other warning the failure goes to the debug output and this screen stays.
                if (resultado == AvisosSessaoDoDispositivo.Nulo)
                {
                    await navigationController.PushAsync<ModeloApresentacaoOpcoesSeletorSprayer>(fabricaApresentacaoOpcoesSeletorSprayer.Create()).WithSync();
                    return;
                }
                else Debug.WriteLine("Erro alterando sessão de dispositivo");
            }
        }

        /// <summary>
        /// Método para obter número de serie do dispositivo.
        /// </summary>
#pragma warning disable S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        private async void GetNumeroDeSerieDispositivo()
#pragma warning restore S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        {
            // The catch filter matches one exact exception message; any exception with a different
            // message is not handled by it.
            try
            {
                var nroSerieResult = await bus.Send(new ObterNumeroSerieDoDispositivo()).WithSync();
                // The serial number is shown only when the query succeeds, reports no warning and
                // yields a non-null value.
                if (nroSerieResult.TryGetValue(out numeroSerieDoDispositivo, out var avisosNroSerie) && avisosNroSerie == AvisosDispositivo.Nulo && numeroSerieDoDispositivo != null)
                {
                    synchronizationContext.Send(_ => NumeroSerieDispositivo = numeroSerieDoDispositivo!.NumeroSerie, default);
                }
            }
            catch (Exception e) when (e.Message == "The table 'dispositivo'.' was not found.")
            {
                //Nao tem parametros ainda.
            }
        }

        /// <summary>
        /// Método para obter informação de versão.
        /// </summary>
        private void GetInformacaoVersao()
        {
            // Reads the informational version of the executing assembly; when the attribute is
            // missing, the text 0.0.0 is used instead.
            AssemblyInformationalVersionAttribute? attribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            string infoBruta = attribute?.InformationalVersion ?? "0.0.0";
            // Everything after the first plus sign is dropped, and the rest is split on dots.
            string infoSemPrerelease = infoBruta.Split('+')[0];
            string[] segmentos = infoSemPrerelease.Split('.');
            StringBuilder strBuilder = new StringBuilder();

            // All segments except the last are copied back, each followed by its dot.
            for (int i = 0; i < segmentos.Length - 1; i++)
            {
                strBuilder.Append(segmentos[i]);
                strBuilder.Append('.');
            }

            // When the last segment parses as an integer, it is written reduced by one; otherwise
            // it is copied unchanged. Example: 2.4.7+abc gives segments 2, 4 and 7 and the result
            // 2.4.6. For 1.2.0-beta, the last segment 0-beta does not parse and is kept. A version
            // with no dot, such as 5, yields 4.
            if (int.TryParse(segmentos[segmentos.Length - 1], out int numeroVersao))
            {
                strBuilder.Append(numeroVersao - 1);
            }
            else
            {
                strBuilder.Append(segmentos[segmentos.Length - 1]);
            }

            VersionInfo = strBuilder.ToString();
        }

        /// <summary>
        /// Gerenciar a operação (Teste de injetores, pressurização ou calibração)
        /// </summary>
        private async Task TaskBtnGerenciar()
        {
            // The command pops this screen off the navigation stack, exactly as TaskBtnVoltar
            // does.
            await navigationController.PopAsync(this).WithSync();
        }

        /// <summary>
        /// Tasks the BTN configuracao.
        /// </summary>
#pragma warning disable S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        private async Task TaskBtnConfiguracao()
#pragma warning restore S2221 // "Exception" should not be caught when not required by called methods (or code paths) //Falso positivo
        {
            // Pushes the configuration menu with identidadeConfiguracaoPadrao as input; if
            // ObterNomeDoAplicativo has not set it yet, the enum's default value is passed.
            await navigationController.PushAsync<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeConfiguracaoAplicativoSprayer>(fabricaApresentacaoTelaSelecaoMenuConfiguracao.Create(), identidadeConfiguracaoPadrao).WithSync();
        }

        /// <summary>
        /// Tasks the BTN relatorio.
        /// </summary>
        private async Task TaskBtnRelatorio()
        {
            // Same job-selection step as in TaskBtnNavegacao, but without requiring a session:
            // with no job, the management screen is shown, and a null result aborts.
            if (idTrabalho == null)
            {
                idTrabalho = await navigationController.PushAsync<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho?, IdentidadeTrabalho?>(fabricaTelaGerenciarTrabalho.Create(), idTrabalho).WithSync();
                if (idTrabalho == null)
                {
                    return;
                }
                await ObterNomeDoTrabalho().WithSync();
            }
            // Here idTrabalho is non-null, coming from the session, an earlier selection or the
            // screen just shown, and it is passed as input to the report menu.
            await navigationController.PushAsync<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho>(fabricaApresentacaoTelaSelecaoMenuRelatorio.Create(), idTrabalho).WithSync();
        }

        #endregion
    }
}
