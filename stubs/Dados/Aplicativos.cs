// Stand-in for the host terminal's application and configuration identities; not this project's code.
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    /// <summary>An application of the terminal.</summary>
    public partial record IdentidadeAplicativo(ushort Valor);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos
{
    public static class FabricaIdentidadeAplicativo
    {
        public static IdentidadeAplicativo Sprayer { get; } = new(1);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    /// <summary>One configuration of an application: which controllers it drives, by number.</summary>
    public record IdentidadeConfiguracaoAplicativo(IdentidadeAplicativo IdentidadeAplicativo, ushort Valor);

    /// <summary>Configuration numbers of the spraying configurations that have no place in the sprayer's own list.</summary>
    public static class TipoConfiguracaoAplicativo
    {
        public const ushort PulverizacaoTransistorVeiculoNenhum = 3;
    }

    public enum GrupoAplicativo : ushort { PulverizacaoPonteH = 6 }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSprayer.ConfiguracaoAplicativos
{
    /// <summary>The sprayer's configurations, valued as the configuration numbers of their screens.</summary>
    public enum IdentidadeConfiguracaoAplicativoSprayer : ushort { PontaHGuia = 1, Multiponto = 2, MultipontoCortes = 4, PontaH3D = 5 }
}
