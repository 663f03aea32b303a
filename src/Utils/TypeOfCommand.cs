namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;

/// <summary>What a command handed from a configuration to its navigation screen does.</summary>
public enum TypeOfCommand
{
    Inicializar,
    AlterarStatus,
    AlterarCorteSecao,
    AlterarStatusSecao,
    AlterarCorteSecaoSecao,
}
