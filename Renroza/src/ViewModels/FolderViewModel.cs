/*
 * View model for one folder: its id, file count, pin state, icon and drag-drop acceptance. The
 * metadata constructor copies ClientUserFolder values and validates renames through the Host's
 * CanRenameFolderAsync. SetPinnedAt keeps PinnedAt, IsPinned and SortByDate consistent. An empty
 * Id marks the default personal folder built by GetDefaultFolder.
 */
using Renroza.Localization;
using Renroza.Services;
using System;

namespace Renroza.ViewModels;

public class FolderViewModel : EditableNameViewModel, IDragDropTarget
{
    /// <summary>
    /// Only this class sets the id, through the metadata constructor or GetDefaultFolder. Empty
    /// means the default folder.
    /// </summary>
    public string Id
    {
        get => field;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public IFolderActions Host
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public int TablaturesCount
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsDraggedOver
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool Highlight
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsPinned
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// These are plain fields without change notification. SetPinnedAt is what keeps them in step
    /// with IsPinned.
    /// </summary>
    public DateTime? PinnedAt;
    public DateTime CreatedAt;
    public DateTime SortByDate;

    public string Icon
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = "folder";

    public FolderViewModel()
    {

    }

    public FolderViewModel(ClientUserFolder metadata, IFolderActions host)
    {
        Host = host;
        Id = metadata.Id;
        TablaturesCount = metadata.FileCount;
        CreatedAt = metadata.CreatedAtUtc;
        // CreatedAt must be set first, because SortByDate falls back to it when the folder is not
        // pinned.
        SetPinnedAt(metadata.PinnedAtUtc);

        // The rename check reads Host and Id when a name is tried, so a later change to Host is
        // used.
        InitName(metadata.Name, null, async (newName) => await Host.CanRenameFolderAsync(Id, newName));
    }

    public bool CanDropItem(IDragDropSource source)
    {
        // Can drop a file into any folder
        return source is LocalFileViewModel;
    }

    /// <summary>
    /// The default folder's empty Id makes IsDefaultFolder return true, and FilePickerViewModel
    /// treats it as the all-files view.
    /// </summary>
    public static FolderViewModel GetDefaultFolder(int fileCount)
        => new FolderViewModel()
        {
            Host = new DummyFolderActions(),
            Name = MyTabs.SectionName_PersonalTablatures,
            TablaturesCount = fileCount,
            Id = "",
            Icon = "files"
        };

    /// <summary>
    /// Pinning stamps the current UTC time. Unpinning passes null, so SortByDate drops back to
    /// CreatedAt.
    /// </summary>
    public void ToggleIsPinned()
        => SetPinnedAt(!IsPinned ? DateTime.UtcNow : null);

    public void SetPinnedAt(DateTime? pinnedAt)
    {
        PinnedAt = pinnedAt;
        IsPinned = PinnedAt.HasValue;
        // For example, a folder created at 09:00 and pinned at 12:00 sorts by 12:00. Once
        // unpinned, it sorts by 09:00.
        SortByDate = PinnedAt.HasValue ? PinnedAt.Value : CreatedAt;
    }

    public bool IsDefaultFolder() => string.IsNullOrEmpty(Id);
}
