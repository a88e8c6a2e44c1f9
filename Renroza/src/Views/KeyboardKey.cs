using Avalonia.Media;

namespace Renroza.Views;

/// <summary>
/// One key cap of a keyboard shortcut: its label, the size and weight the label is drawn with,
/// and whether the key is pressed twice.
/// </summary>
public class KeyboardKey
{
    public string Text { get; }
    public double FontSize { get; }
    public FontWeight FontWeight { get; }
    public bool PressTwice { get; }

    public KeyboardKey(string text, double fontSize = 13, FontWeight fontWeight = FontWeight.SemiBold, bool pressTwice = false)
    {
        Text = text;
        FontSize = fontSize;
        FontWeight = fontWeight;
        PressTwice = pressTwice;
    }

    public override string ToString() => Text;
}
