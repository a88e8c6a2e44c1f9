/*
 * Design-time version of the file picker. It builds fixed sample folders and files through the
 * parameterless base constructor, so no SyncEngine is set and no value-changed handlers are
 * registered. The sample files are wired back to this instance as click and selection host. The
 * first folder is selected, and folder-change handling is overridden to do nothing, so the preview
 * never queries for files. The reset command is replaced with a local one that only clears the
 * search text.
 */
using Renroza.Core.Localization;
using Renroza.Localization;
using System;

namespace Renroza.ViewModels;

public class DesignFilePickerViewModel : FilePickerViewModel
{
    public DesignFilePickerViewModel()
    {
        // Details
        var host = new DummyFolderActions();
        // Forces the search-context layout in the preview, independent of SearchText.
        IsSearchContext = true;
        // All folders share one DummyFolderActions host. The first one uses the "files" icon like
        // the default folder from FolderViewModel.GetDefaultFolder.
        Folders =
        [
            new() { Host = host, Name = "My Tablatures", TablaturesCount = 5, Icon = "files" },
            new() { Host = host, Name = "Folder 2", TablaturesCount = 17 },
            new() { Host = host, Name = "Folder 3", TablaturesCount = 0 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
        ];
        Files = [
            new()
            {
                Name = "Tablature 1",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddMinutes(-6)
            },
            new()
            {
                Name = "Tablature 2",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddHours(-1)
            },
            new()
            {
                Name = "Tablature 3",
                ScaleShort = "F# Low Pygmy 21",
                IsBundle = true,
                LastActivity = DateTime.UtcNow
            },
            new()
            {
                Name = "Tablature 4",
                ScaleShort = "B Amara 9",
                IsBundle = true,
                LastActivity = DateTime.UtcNow.AddMonths(-3)
            },
            new()
            {
                Name = "Tablature 5",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddMonths(-16)
            },
            new()
            {
                Name = "Tablature 6",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddMonths(-60)
            },
            new()
            {
                Name = "Tablature 7",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddMinutes(-1)
            },
            new()
            {
                Name = "Tablature 8",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddHours(-36)
            },
            new()
            {
                Name = "Tablature 9",
                ScaleShort = "D Kurd 10",
                IsBundle = false,
                LastActivity = DateTime.UtcNow.AddHours(-8)
            }
        ];

        // Without these hosts, clicking or selecting a sample file would not reach OnItemClicked
        // or OnItemSelectedChanged.
        foreach (var file in Files)
        {
            file.ClickableHost = this;
            file.SelectableHost = this;
        }
        // This only sets the text. The parameterless base constructor registers no SearchText
        // handler, so no delayed search is queued.
        SearchText = "search text";

        // Actions
        SelectedSortOption = SortOptions[0];
        // This triggers OnSelectedFolderChanged, which is overridden below so no refresh runs.
        SelectedFolder = Folders[0];
        // The base class creates its AsyncCommand only in the SyncEngine constructor, so without
        // this the command would stay unset.
        ResetSearchCommand = new RelayCommand(() => SearchText = string.Empty);
    }

    /// <summary>
    /// The base version calls RefreshFilesAsync, which reads _fileSync. The parameterless
    /// constructor leaves that field unset.
    /// </summary>
    protected override void OnSelectedFolderChanged()
    {
        // Nothing
    }
}
