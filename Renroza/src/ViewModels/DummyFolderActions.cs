/*
 * Placeholder folder actions: each command is a DummyCommand, any rename is accepted, and
 * ShowFolderActions is left for the caller to set.
 */
using System.Windows.Input;

namespace Renroza.ViewModels;

public class DummyFolderActions : IFolderActions
{
    public Task<bool> CanRenameFolderAsync(string id, string newName)
    {
        return Task.FromResult(true);
    }

    public bool ShowFolderActions { get; set; }
    public ICommand DeleteFolderCommand { get; set; } = new DummyCommand();
    public ICommand DuplicateFolderCommand { get; set; } = new DummyCommand();
    public ICommand PinFolderCommand { get; set; } = new DummyCommand();
}
