using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// Runs an asynchronous task, with or without the command parameter. When it observes its
/// execution (the default), the command cannot execute again until the running task ends, so a
/// double click runs it once. An exception is shown and reported instead of ending the app.
/// </summary>
public class AsyncCommand : ICommand
{
    private readonly Func<object?, Task> _execute;
    private readonly bool _observeCanExecute;
    private bool _isExecuting;

    public AsyncCommand(Func<Task> execute, bool observeCanExecute = true)
    {
        _execute = _ => execute();
        _observeCanExecute = observeCanExecute;
    }

    public AsyncCommand(Func<object?, Task> execute, bool observeCanExecute = true)
    {
        _execute = execute;
        _observeCanExecute = observeCanExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool IsExecuting => _isExecuting;

    public bool CanExecute(object? parameter) => !(_observeCanExecute && _isExecuting);

    public async void Execute(object? parameter)
    {
        if (!CanExecute(parameter))
            return;

        try
        {
            await ExecuteAsync(parameter);
        }
        catch (Exception e)
        {
            e.NotifyAndReport();
        }
    }

    public async Task ExecuteAsync(object? parameter)
    {
        SetIsExecuting(true);
        try
        {
            await _execute(parameter);
        }
        finally
        {
            SetIsExecuting(false);
        }
    }

    private void SetIsExecuting(bool value)
    {
        _isExecuting = value;
        if (_observeCanExecute)
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
