using System;
using System.Windows.Input;
using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// Opens a web address in the default browser.
/// </summary>
public class UriCommand : ICommand
{
    private readonly string _url;

    public UriCommand(string url)
    {
        _url = url;
    }

    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => UriService.LaunchUri(_url);
}
