namespace Renroza.ViewModels;

/// <summary>
/// A text with a flag, e.g. a password requirement and whether it is met.
/// </summary>
public class BoolString : BaseViewModel
{
    public BoolString(string text, bool boolean = false)
    {
        _text = text;
        _boolean = boolean;
    }

    private string _text;
    public string Text
    {
        get => _text;
        set => Set(ref _text, value);
    }

    private bool _boolean;
    public bool Boolean
    {
        get => _boolean;
        set => Set(ref _boolean, value);
    }

    public override string ToString() => Text;
}
