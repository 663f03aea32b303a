/*
 * Holds the name, text, image bytes, visibility and command for one button, and builds the command
 * from the given action at construction.
 */
using System.ComponentModel;
using System.Windows.Input;
using Solribex.Presentation.View;

namespace Solribex.Aplicacao.Pulverizacao.ModeloApresentacao.Aplicativo.Sprayer.Utils;

public class BotaoDireitaInfo : INotifyPropertyChanged
{
    public BotaoDireitaInfo(string nomeBotao, string text, IEnumerable<byte> sourceImage, Action commandAction, bool isVisible)
    {
        this.NomeBotao = nomeBotao;
        this.Text = text;
        this.SourceImage = sourceImage;
        // The action is wrapped in a SynchronizedCommand here, so callers supply only the
        // delegate. Assigning Command later replaces that wrapper.
        this.Command = new SynchronizedCommand(commandAction);
        this.IsVisible = isVisible;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string NomeBotao { get; set; }

    public string Text { get; set; }

    public IEnumerable<byte> SourceImage { get; set; }

    public ICommand Command { get; set; }

    public bool IsVisible { get; set; }
}
