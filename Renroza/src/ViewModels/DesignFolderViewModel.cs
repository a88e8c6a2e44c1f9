/*
 * Builds a folder view model from a fixed sample folder, pinned at construction time, with
 * placeholder actions whose folder menu is shown.
 */
using Renroza.Services;

namespace Renroza.ViewModels;

public class DesignFolderViewModel : FolderViewModel
{
    public DesignFolderViewModel() : base(
        new ClientUserFolder
        {
            Name="Folder 1",
            FileCount=32,
            Id="",
            PinnedAtUtc=DateTime.UtcNow
        },
        new DummyFolderActions
        {
            ShowFolderActions = true
        })
    {
    }
}
