/*
 * Command sets that a view model exposes for file and folder entries, plus async checks on whether
 * a rename to a new name is allowed.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

public interface IFileActions
{
    ICommand ExportFileCommand { get; }
    ICommand PublishFileCommand { get; }
    ICommand DeleteFileCommand { get; }
    ICommand DuplicateFileCommand { get; }
    ICommand OpenFileCommand { get; }
    ICommand MoveFileCommand { get; }
    /// <summary>
    /// Resolves to true when the file with this id may take newName.
    /// </summary>
    Task<bool> CanRenameFileAsync(string id, string newName);
}

public interface IFolderActions
{
    public ICommand DeleteFolderCommand { get; set; }
    public ICommand DuplicateFolderCommand { get; set; }
    public ICommand PinFolderCommand { get; set; }
    public bool ShowFolderActions { get; set; }
    public Task<bool> CanRenameFolderAsync(string id, string newName);
}
