using System;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// A command that does nothing: design-time view models bind it so no command is null.
/// </summary>
public class DummyCommand : ICommand
{
    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter)
    {
    }
}
