/*
 * Menu entries for the home screen. A page entry holds the page it opens, its label and an icon
 * name. A button entry runs a command instead, and a separator entry cannot be selected. Both
 * setters raise a change notification only when the value differs.
 */
namespace Renroza.ViewModels;

public class HomeMenuItemViewModel : TabItemWithNotifications
{
    /// <summary>
    /// Public field, so changing it raises no notification; the parameterless and button
    /// constructors leave it at the enum's default value.
    /// </summary>
    public HomePage Page;

    /// <summary>
    /// Icon shown until one is assigned; string.Equals compares ordinally, so a change in letter
    /// case counts as a new value.
    /// </summary>
    private string _IconName = "lock";
    public string IconName
    {
        get => _IconName;
        set
        {
            if (string.Equals(_IconName, value)) return;
            _IconName = value;
            OnPropertyChanged(nameof(IconName));
        }
    }

    private bool _IsSelectable = true;
    public bool IsSelectable
    {
        get => _IsSelectable;
        set
        {
            if (_IsSelectable == value) return;
            _IsSelectable = value;
            OnPropertyChanged(nameof(IsSelectable));
        }
    }

    public HomeMenuItemViewModel()
    {
        
    }
    
    public HomeMenuItemViewModel(HomePage page, string label, string iconName) : base()
    {
        Page = page;
        Header = label;
        IconName = iconName;
    }
}

public class HomeMenuButtonItem : HomeMenuItemViewModel
{
    public System.Windows.Input.ICommand Command { get; }

    public HomeMenuButtonItem(string label, string iconName, System.Windows.Input.ICommand command)
    {
        Header = label;
        IconName = iconName;
        Command = command;
    }

    public HomeMenuButtonItem(string label, string iconName, System.Action<object> action)
    {
        Header = label;
        IconName = iconName;
        Command = new RelayCommand(action);
    }

    public HomeMenuButtonItem(string label, string iconName, System.Func<object, System.Threading.Tasks.Task> func)
    {
        Header = label;
        IconName = iconName;

        // The task-returning function is wrapped in an async lambda so it can be handed to
        // RelayCommand.
        Command = new RelayCommand(async (parameter) => await func(parameter));
    }
}

public class HomeMenuSeparatorItem : HomeMenuItemViewModel
{
    public HomeMenuSeparatorItem()
    {
        IsSelectable = false;
    }
}
