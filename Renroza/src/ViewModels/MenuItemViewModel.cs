using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// An item of a menu flyout. The menu styles bind Text (Header is the same value under the name
/// the view models use); a "-" header makes a separator, and IsChecked marks a section header
/// row that cannot be clicked.
/// </summary>
public class MenuItemViewModel : BaseViewModel
{
    public MenuItemViewModel()
    {
    }

    public MenuItemViewModel(string header, ICommand command, object? commandParameter = null, bool staysOpenOnClick = false)
    {
        _text = header;
        _command = command;
        _commandParameter = commandParameter;
        _staysOpenOnClick = staysOpenOnClick;
    }

    /// <summary>A new separator line.</summary>
    public static MenuItemViewModel Separator => new() { Text = "-" };

    /// <summary>A title row that groups the items below it.</summary>
    public static MenuItemViewModel SectionHeader(string text) => new() { Text = text, IsChecked = true };

    private string _text = "";
    public string Text
    {
        get => _text;
        set
        {
            if (Set(ref _text, value))
                OnPropertyChanged(nameof(Header));
        }
    }

    public string Header
    {
        get => Text;
        set => Text = value;
    }

    private ICommand? _command;
    public ICommand? Command
    {
        get => _command;
        set => Set(ref _command, value);
    }

    private object? _commandParameter;
    public object? CommandParameter
    {
        get => _commandParameter;
        set => Set(ref _commandParameter, value);
    }

    private bool _isEnabled = true;
    public bool IsEnabled
    {
        get => _isEnabled;
        set => Set(ref _isEnabled, value);
    }

    private bool _staysOpenOnClick;
    public bool StaysOpenOnClick
    {
        get => _staysOpenOnClick;
        set => Set(ref _staysOpenOnClick, value);
    }

    private bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set => Set(ref _isChecked, value);
    }

    private object? _tag;
    public object? Tag
    {
        get => _tag;
        set => Set(ref _tag, value);
    }

    private bool _showPremiumIcon;
    public bool ShowPremiumIcon
    {
        get => _showPremiumIcon;
        set => Set(ref _showPremiumIcon, value);
    }
}
