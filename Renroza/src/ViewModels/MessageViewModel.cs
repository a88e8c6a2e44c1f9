/*
 * Holds what a message dialog shows, for a view to bind to: a title, the message text, the dialog
 * width, and an optional checkbox whose text is OptionText and whose state is kept in IsChecked.
 */
namespace Renroza.ViewModels;

/// <summary>
/// Dialog content showing a title and a message, optionally with a checkbox option.
/// </summary>
public class MessageViewModel : BaseViewModel, IDialogContent
{
    public MessageViewModel(string message, string? title = null, double width = 500)
    {
        _message = message;
        // A null title becomes "", so Title is never null and HasTitle is false until a title is
        // set.
        _title = title ?? "";
        _width = width;
    }

    /// <summary>
    /// Lets a caller give a width without a title, e.g. new MessageViewModel(text, 320) gives an
    /// empty title and a width of 320.
    /// </summary>
    public MessageViewModel(string message, double width) : this(message, null, width)
    {
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            // HasTitle is computed from Title and has no field of its own, so its change notice is
            // raised here, only when Set reports that Title changed.
            if (Set(ref _title, value))
                OnPropertyChanged(nameof(HasTitle));
        }
    }

    public bool HasTitle => !string.IsNullOrEmpty(Title);

    private string _message;
    public string Message
    {
        get => _message;
        set => Set(ref _message, value);
    }

    private double _width;
    public double Width
    {
        get => _width;
        set => Set(ref _width, value);
    }

    private bool _hasOption;
    public bool HasOption
    {
        get => _hasOption;
        set => Set(ref _hasOption, value);
    }

    private string _optionText = "";
    public string OptionText
    {
        get => _optionText;
        set => Set(ref _optionText, value);
    }

    private bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set => Set(ref _isChecked, value);
    }
}
