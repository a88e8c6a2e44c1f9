using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// A command of an editor module, bound to the editor it was made for. It does nothing while the
/// editor is busy (its lock is held by a save or by a command being applied), and an exception
/// is shown and reported instead of ending the app. Synchronous actions run at once.
/// </summary>
public class EditorCommand : ICommand
{
    private readonly Func<object?, Task>? _executeAsync;
    private readonly Action<object?>? _execute;
    private readonly TablatureEditorViewModel _editor;

    public EditorCommand(Func<Task> execute, TablatureEditorViewModel editor)
    {
        _executeAsync = _ => execute();
        _editor = editor;
    }

    public EditorCommand(Func<object?, Task> execute, TablatureEditorViewModel editor)
    {
        _executeAsync = execute;
        _editor = editor;
    }

    public EditorCommand(Action<object?> execute, TablatureEditorViewModel editor)
    {
        _execute = execute;
        _editor = editor;
    }

    public EditorCommand(Action execute, TablatureEditorViewModel editor)
    {
        _execute = _ => execute();
        _editor = editor;
    }

    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    public async void Execute(object? parameter)
    {
        if (_editor.Lock.CurrentCount == 0)
            return;

        try
        {
            if (_execute != null)
                _execute(parameter);
            else
                await _executeAsync!(parameter);
        }
        catch (Exception e)
        {
            e.NotifyAndReport();
        }
    }
}

/// <summary>
/// An editor command whose action takes a parameter of type T.
/// </summary>
public class EditorCommand<T> : EditorCommand
{
    public EditorCommand(Action<T> execute, TablatureEditorViewModel editor)
        : base(parameter => execute((T)parameter!), editor)
    {
    }
}
