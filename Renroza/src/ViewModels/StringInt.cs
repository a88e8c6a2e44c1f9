namespace Renroza.ViewModels;

/// <summary>
/// An integer with the text a list shows for it.
/// </summary>
public class StringInt
{
    public StringInt(string text, int integer)
    {
        Text = text;
        Integer = integer;
    }

    public string Text { get; }

    public int Integer { get; }

    public override string ToString() => Text;
}
