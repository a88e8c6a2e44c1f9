/*
 * Implements the file action interface with inert commands and a rename check that accepts
 * anything, so file view models can be built without a real file service.
 */
using System.Windows.Input;

namespace Renroza.ViewModels;

public class DummyFileActions : IFileActions
{
    public ICommand ExportFileCommand { get; }
    public ICommand PublishFileCommand { get; }
    public ICommand DeleteFileCommand { get; }
    public ICommand DuplicateFileCommand { get; }
    public ICommand OpenFileCommand { get; }
    public ICommand MoveFileCommand { get; }
    
    public DummyFileActions()
    {
        ExportFileCommand = new DummyCommand();
        PublishFileCommand = new DummyCommand();
        DeleteFileCommand = new DummyCommand();
        DuplicateFileCommand = new DummyCommand();
        OpenFileCommand = new DummyCommand();
        MoveFileCommand = new DummyCommand();
    }

    /// <summary>
    /// Accepts every id and name, so renames are never rejected. The task is already completed, so
    /// awaiting it does not yield.
    /// </summary>
    public Task<bool> CanRenameFileAsync(string id, string newName)
    {
        return Task.FromResult(true);
    }
}
