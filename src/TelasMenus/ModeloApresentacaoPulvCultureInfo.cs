/*
 * When run, the view model asks the bus for the device session, then for that session's device,
 * and turns the device's language setting into a CultureInfo handed to the SetCultureInfo
 * callback. After that it pushes the sprayer start screen and pops itself, so the culture step
 * always runs before navigation begins. If either query has no value or returns warnings, no
 * callback is made and navigation still follows.
 */
using System.Globalization;
using System.Threading;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;

public class ModeloApresentacaoPulvCultureInfo : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoTelaInicialSprayer, Void, Void>> fabricaApresentacaoTelaInicialSprayer;
    /// <summary>
    /// Backing delegate for SetCultureInfo; stays null until a caller assigns one.
    /// </summary>
    private Action<CultureInfo> _setCultureInfo;
    public ModeloApresentacaoPulvCultureInfo(Bus bus, NavigationController navigationController, Factory<PresenterBase<ModeloApresentacaoTelaInicialSprayer, Void, Void>> fabricaApresentacaoTelaInicialSprayer)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        this.fabricaApresentacaoTelaInicialSprayer = fabricaApresentacaoTelaInicialSprayer;
    }

    /// <summary>
    /// The property raises a change notification only when a different delegate is assigned, so
    /// assigning the same one again is silent.
    /// </summary>
    public Action<CultureInfo> SetCultureInfo { get => _setCultureInfo; set { if (Equals(_setCultureInfo, value)) { return; } _setCultureInfo = value; OnPropertyChanged(); } }

    protected override async Task OnRunStarting(Void input)
    {
        await GetCultureInfo();

        NavegarParaNavegacao();
    }

    private async Task NavegarParaNavegacao()
    {
        await navigationController.PushAsync(
            fabricaApresentacaoTelaInicialSprayer.Create());

        await navigationController.PopAsync(this);
    }

    private async Task GetCultureInfo()
    {
        var consulta = await bus.Send(new ObterSessaoDoDispositivo());

        // Goes on only when the query has a value and no warnings; any other outcome ends the
        // method with the culture unchanged.
        if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisos) && avisos == default)
        {
            // Starting from the thread's current culture means a language outside the six handled
            // cases passes that culture to the callback unchanged.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            var consultaDisp = await bus.Send(new ObterDispositivo(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, sessaoDoDispositivo.Identidade.IdentidadeDispositivo));
            if (consultaDisp.TryGetValue(out var disp, out var avisosDispositivo) && avisosDispositivo == default)
            {
                switch (disp.TipoLinguagem.Linguagem)
                {
                    case TipoLinguagem.Tipo.PortugueseBrazilian:
                        culture = new CultureInfo("pt-BR");
                        break;

                    case TipoLinguagem.Tipo.Spanish:
                        culture = new CultureInfo("es-AR");
                        break;

                    case TipoLinguagem.Tipo.English:
                        culture = new CultureInfo("en-US");
                        break;

                    case TipoLinguagem.Tipo.Italian:
                        culture = new CultureInfo("it-IT");
                        break;

                    case TipoLinguagem.Tipo.Malay:
                        culture = new CultureInfo("ms");
                        break;

                    case TipoLinguagem.Tipo.Indonesian:
                        culture = new CultureInfo("id-ID");
                        break;
                }

                // Reached only when the device query succeeds; the null-conditional call skips it
                // when no callback was set.
                SetCultureInfo?.Invoke(culture);
            }
        }
    }
}
