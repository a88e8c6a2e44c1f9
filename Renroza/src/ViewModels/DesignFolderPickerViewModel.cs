/*
 * Design-time folder picker with four sample folders that share one DummyFolderActions host.
 * ConfirmNewFolderCommand is given a DummyCommand, because the base class builds its real confirm
 * command only in the SyncEngine constructor.
 */
using Renroza.Core.Localization;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class DesignFolderPickerViewModel : FolderPickerViewModel
{
    public DesignFolderPickerViewModel()
    {
        ConfirmNewFolderCommand = new DummyCommand();
        // Details
        var host = new DummyFolderActions();
        Folders =
        [
            new() { Host = host, Name = "Folder 1", TablaturesCount = 5 },
            new() { Host = host, Name = "Folder 2", TablaturesCount = 17 },
            new() { Host = host, Name = "Folder 3", TablaturesCount = 0 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
        ];
    }
}
