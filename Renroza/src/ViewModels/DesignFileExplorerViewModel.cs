/*
 * Fills the file explorer view model with fixed sample content for design-time previews: a warning
 * conflict banner, nine sample tablature items, a header showing a search tag, and a DummyCommand
 * for each command it assigns. The sample LastActivity values are offsets from the current UTC
 * time, ranging from now back to 60 months. This gives relative-time labels and the last-activity
 * sort varied input. The empty-state design variants derive from this class and override only what
 * they change.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.Services.Notification;
using System;

namespace Renroza.ViewModels;

public class DesignFileExplorerViewModel : FileExplorerViewModel
{
    /// <summary>
    /// Uses the base parameterless constructor, so only the values set here are populated. The
    /// banner's primary action is an empty lambda, so the button can render without doing anything.
    /// </summary>
    public DesignFileExplorerViewModel()
    {
        // Notification banner
        ConflictNotification = new NotificationToast(
            NotificationCardType.Warning,
            Notifications.Conflict_Generic_Title,
            Notifications.Conflict_Generic_Message)
            .WithPrimaryAction(Notifications.Conflict_CTA_Primary, () => { });

        // Details
        Items =
        [
            new()
              {
                  // Scale names repeat and IsBundle differs on purpose, so scale sorting, grouping
                  // and bundle markers have something to show. The LastActivity offsets span
                  // minutes, hours, months and years, in no order.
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

        // Header
        CurrentFolderName = "All tablatures";
        // SearchText must be set before the next line, because SearchTag is built from its current
        // value.
        SearchText = "search text";
        // MyTabs.Search_Tag is a format string whose placeholder receives SearchText, so it shows
        // "search text" in the preview.
        SearchTag = string.Format(MyTabs.Search_Tag, SearchText);

        // Actions
        SelectedSortOption = SortOptions[0];
        // Each bound command gets its own DummyCommand instance, so buttons bound to these
        // commands have an object to bind to in the designer.
        DeleteSelectedFilesCommand = new DummyCommand();
        DuplicateSelectedFilesCommand = new DummyCommand();
        CopyFilesCommand = new DummyCommand();
        PasteFilesCommand = new DummyCommand();
        ImportFilesCommand = new DummyCommand();
        ExportFileCommand = new DummyCommand();
        PublishFileCommand = new DummyCommand();
        DeleteFileCommand = new DummyCommand();
        DuplicateFileCommand = new DummyCommand();
        OpenFileCommand = new DummyCommand();
        NewTablatureCommand = new DummyCommand();
        ExploreLibraryCommand = new DummyCommand();
        MoveFileCommand = new DummyCommand();
        MoveSelectedFilesCommand = new DummyCommand();
    }
}
