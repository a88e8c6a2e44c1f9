using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// A single reusable modal dialog; ShowAsync completes with true on OK (after validation passes)
/// and false on Cancel.
/// </summary>
public class EditorOverlayViewModel : BaseViewModel
{
    private string _okButtonText = Common.Ok;
    private TaskCompletionSource<bool> _tcs;
    private System.Func<Task<bool>> _validation;

    private BaseViewModel _content;
    public BaseViewModel Content
    {
        get => _content;
        set
        {
            if (Equals(_content, value))
                return;
            _content = value;
            OnPropertyChanged();
        }
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value))
                return;
            _title = value;
            OnPropertyChanged();
        }
    }

    private bool _isVisible;
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (_isVisible == value)
                return;
            _isVisible = value;
            OnPropertyChanged();
        }
    }

    public string OkButtonText
    {
        get => _okButtonText;
        set
        {
            if (string.Equals(_okButtonText, value))
                return;
            _okButtonText = value;
            OnPropertyChanged();
        }
    }

    private ICommand _okCommand;
    public ICommand OkCommand
    {
        get => _okCommand;
        set
        {
            if (Equals(_okCommand, value))
                return;
            _okCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand _cancelCommand;
    public ICommand CancelCommand
    {
        get => _cancelCommand;
        set
        {
            if (Equals(_cancelCommand, value))
                return;
            _cancelCommand = value;
            OnPropertyChanged();
        }
    }

    public EditorOverlayViewModel()
    {
        // OK runs asynchronously so a validation callback can be awaited before the dialog closes.
        OkCommand = new AsyncCommand(OkAsync, false);
        CancelCommand = new RelayCommand(Cancel);
    }

    /// <summary>
    /// Only one dialog may be pending at a time: a second call replaces _tcs, and the earlier
    /// caller's task is then never completed.
    /// </summary>
    public async Task<bool> ShowAsync(
        BaseViewModel content,
        string title,
        string okButtonText = null,
        bool skipCloseAnimation = false,
        System.Func<Task<bool>> validation = null
    )
    {
        Content = content;
        Title = title;
        OkButtonText = okButtonText ?? Common.Ok;
        IsVisible = true;
        _validation = validation;
        // Created last, after the content is shown; OK or Cancel before this would hit a null or
        // already-completed source.
        _tcs = new TaskCompletionSource<bool>();
        var result = await _tcs.Task;

        // Skip close animation if the user canceled.
        // This is relevant when exporting videos, where the
        // validation fails if the user tries to switch to
        // a different tab (when a video was already exported on
        // that tab). The issue is that the animation would trigger
        // for a moment before it determines that navigation
        // is disabled.
        if (skipCloseAnimation && !result)
            return result;

        IsVisible = false;
        // Keeps the content in place for the 200 ms close animation, then drops it so the view
        // stops binding to it.
        await Task.Delay(200);
        Content = null;

        return result;
    }

    private async Task OkAsync()
    {
        // A false result keeps the dialog open and the task pending, so the user can correct the
        // input or cancel.
        if (_validation is not null)
        {
            var valid = await _validation();
            if (!valid)
                return;
        }

        // TrySetResult does nothing if the task is already completed, so a second OK or Cancel for
        // the same showing is ignored.
        _tcs.TrySetResult(true);
    }

    private void Cancel()
    {
        _tcs.TrySetResult(false);
    }
}
