/*
 * Checks the configuration, installation and GPS menus: each button is run, the screen it opens is
 * read from the top of the navigation stack and, where it matters, the input the menu handed it is
 * compared with controller types built from the store or from the menu's own input. AbrirEVoltar
 * returns to the menu after each screen, so the next button runs from the same menu instance.
 */
using System.Windows.Input;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasGeraisDeConfiguracao;
using Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.TelasMenus;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloPulverizacao.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.TiposControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Pulverizacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Veiculo.Configuracao.Veiculo;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Tests;

public class MenusTests
{
    /// <summary>
    /// A controller type identity pairs an application type with the controller enum cast to
    /// ushort; these two are the spraying transistor and the vehicle guide, as the menus are
    /// expected to pass them.
    /// </summary>
    private static readonly IdentidadeTipoControlador Transistor = new(IdentidadeTipoAplicacao.Pulverizacao, (ushort)IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor);
    private static readonly IdentidadeTipoControlador Guia = new(IdentidadeTipoAplicacao.Veiculo, (ushort)IdentidadeTipoControladorVeiculo.VeiculoGuia);

    /// <summary>Runs a button, takes the screen it opened and goes back from it to <paramref name="menu"/>.</summary>
    private static object AbrirEVoltar(Ambiente ambiente, object menu, ICommand botao)
    {
        ambiente.Executar(botao);
        var tela = ambiente.Topo!;
        // ComandoVoltar is read by reflection because the opened screens share no type that
        // exposes it; a screen without that property makes the null-forgiving GetValue call throw.
        ambiente.Executar((ICommand)tela.GetType().GetProperty("ComandoVoltar")!.GetValue(tela)!);
        Assert.Same(menu, ambiente.Topo);
        return tela;
    }

    [Fact]
    public void J12_Menu_de_configuracao_passa_os_tipos_da_configuracao_guardada()
    {
        var ambiente = new Ambiente();
        // Transistor spraying parameters: tank capacity 600, alarm at 10 per cent, dose 70.
        ambiente.Armazem.AplicandoPulverizacao = true;
        ambiente.Armazem.ControladoresPulverizacao[IdentidadeTipoControladorPulverizacao.PulverizacaoTransistor] =
            new ParametroTipoAplicacaoPulverizacao { CapacidadeDoTanque = 600, PorcentagemNivelDoTanqueAlarme = 10, Dose1 = 70 };
        // MultipontoCortes as input is expected to map to the transistor controller plus the
        // vehicle guide.
        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeConfiguracaoAplicativoSprayer, Void>(IdentidadeConfiguracaoAplicativoSprayer.MultipontoCortes);

        // Maintenance gets only the spraying controller type; operation opens the fixed-rate dose
        // screen filled from the stored Dose1.
        var fluxo = AbrirEVoltar(ambiente, menu, menu.BtnOpcaoManutencao);
        Assert.Equal(Transistor, Assert.IsType<ModeloApresentacaoConfiguracaoControladorFluxoIncremental>(fluxo).Entrada);
        Assert.Equal(70, Assert.IsType<ModeloApresentacaoDoseTaxaFixa>(AbrirEVoltar(ambiente, menu, menu.BtnOpcaoOperacao)).Dose1);

        ambiente.Executar(menu.BtnOpcaoInstalacao);
        var instalacao = Assert.IsType<ModeloApresentacaoTelaSelecaoMenuInstalacao>(ambiente.Topo);
        // Installation is pushed on top of the configuration menu and hands the section screen
        // both types, spraying first.
        Assert.Equal([Transistor, Guia], Assert.IsType<ModeloApresentacaoConfiguracaoSecao>(AbrirEVoltar(ambiente, instalacao, instalacao.BtnConfigSecoes)).Entrada);
        ambiente.Executar(instalacao.BtnConfigTanque);
        var tanque = Assert.IsType<ModeloApresentacaoConfiguracaoCapacidadeTanque>(ambiente.Topo);
        // The alarm level in litres is derived: 10 per cent of 600 is 60.
        Assert.Equal((600f, 60f), (tanque.CapacidadeDoTanque, tanque.LitrosNivelAlarme));
    }

    [Fact]
    public void J12_Sem_sessao_a_manutencao_recebe_um_tipo_vazio()
    {
        var ambiente = new Ambiente();
        // Without a device session the maintenance screen still opens, with a default-constructed
        // controller type.
        ambiente.Armazem.Sessao = null;
        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeConfiguracaoAplicativoSprayer, Void>(IdentidadeConfiguracaoAplicativoSprayer.PontaHGuia);

        ambiente.Executar(menu.BtnOpcaoManutencao);

        Assert.Equal(new IdentidadeTipoControlador(), Assert.IsType<ModeloApresentacaoConfiguracaoControladorFluxoIncremental>(ambiente.Topo).Entrada);
    }

    [Fact]
    public void J12_Menu_de_instalacao_abre_cada_tela()
    {
        var ambiente = new Ambiente();
        // Guide comes first here, yet the operator screen is expected to receive Transistor, the
        // second entry; the section screen receives the very same array instance.
        IdentidadeTipoControlador[] tipos = [Guia, Transistor];
        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>(tipos);

        Assert.IsType<ModeloApresentacaoConfiguracaoVeiculoVeiculo>(AbrirEVoltar(ambiente, menu, menu.BtnConfigVeiculo));
        Assert.IsType<ModeloApresentacaoTelaSelecaoMenuGps>(AbrirEVoltar(ambiente, menu, menu.BtnConfigGps));
        Assert.Same(tipos, Assert.IsType<ModeloApresentacaoConfiguracaoSecao>(AbrirEVoltar(ambiente, menu, menu.BtnConfigSecoes)).Entrada);
        Assert.IsType<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo>(AbrirEVoltar(ambiente, menu, menu.BtnConfigBarraDeLuz));
        Assert.Equal(Transistor, Assert.IsType<ModeloApresentacaoConfiguracaoDoOperador>(AbrirEVoltar(ambiente, menu, menu.BtnConfigAplicativo)).Entrada);
        Assert.IsType<ModeloApresentacaoConfiguracaoCapacidadeTanque>(AbrirEVoltar(ambiente, menu, menu.BtnConfigTanque));
    }

    [Fact]
    public void J13_Informacoes_do_gps_so_com_a_antena_guardada_e_deslocamento_sempre()
    {
        var ambiente = new Ambiente();
        var menu = ambiente.Abrir<ModeloApresentacaoTelaSelecaoMenuGps, Void, Void>(default);

        // With no antenna type stored the GPS information button opens nothing and the menu stays
        // on top; the antenna offset screen opens regardless.
        ambiente.Executar(menu.BtnInformacaoDoGps);
        Assert.Same(menu, ambiente.Topo);
        Assert.IsType<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps>(AbrirEVoltar(ambiente, menu, menu.BtnConfigDeslocamentoAntenaGps));

        // Once any antenna type is set, the same button opens the GPS information screen.
        ambiente.Armazem.AplicativoSolribex!.TipoAntena = "GNSS L1";
        Assert.IsType<ModeloApresentacaoInformacoesGps>(AbrirEVoltar(ambiente, menu, menu.BtnInformacaoDoGps));
    }
}
