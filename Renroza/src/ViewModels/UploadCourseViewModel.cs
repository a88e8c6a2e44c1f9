using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// The admin form to upload a course or update one: its token (the id), author, name, release
/// date, link, write access and the bundle file from My Tabs. An update may leave the file out.
/// </summary>
public class UploadCourseViewModel : ErrorBaseViewModel, IDialogContent
{
    private readonly IDialogManager _dialogManager;
    private readonly CourseModel? _original;

    private string _id = "";
    private string _author = "";
    private string _name = "";
    private DateTimeOffset? _releaseDate = DateTimeOffset.UtcNow.Date;
    private string _link = "";
    private TablatureWritePermission _writeAccess = TablatureWritePermission.CanNeverEdit;
    private List<string> _authors = [];
    private LocalFileViewModel? _file;

    public string DialogTitle => IsUpdate ? Shared.Courses_Update_Title : Shared.Courses_Upload_Title;

    /// <summary>
    /// The id of an existing course is its token and cannot change.
    /// </summary>
    public bool IsUpdate => _original != null;

    public string Id
    {
        get => _id;
        set
        {
            if (string.Equals(_id, value, StringComparison.Ordinal)) return;

            _id = value;
            ClearError(nameof(Id));
            OnPropertyChanged(nameof(Id));
        }
    }

    public string Author
    {
        get => _author;
        set
        {
            if (string.Equals(_author, value, StringComparison.Ordinal)) return;

            _author = value;
            ClearError(nameof(Author));
            OnPropertyChanged(nameof(Author));
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;

            _name = value;
            ClearError(nameof(Name));
            OnPropertyChanged(nameof(Name));
        }
    }

    public DateTimeOffset? ReleaseDate
    {
        get => _releaseDate;
        set
        {
            if (Equals(_releaseDate, value)) return;

            _releaseDate = value;
            OnPropertyChanged(nameof(ReleaseDate));
        }
    }

    public string Link
    {
        get => _link;
        set
        {
            if (string.Equals(_link, value, StringComparison.Ordinal)) return;

            _link = value;
            OnPropertyChanged(nameof(Link));
        }
    }

    public TablatureWritePermission WriteAccess
    {
        get => _writeAccess;
        set
        {
            if (_writeAccess == value) return;

            _writeAccess = value;
            OnPropertyChanged(nameof(WriteAccess));
        }
    }

    public List<TablatureWritePermission> WriteAccessOptions { get; } = Enum.GetValues<TablatureWritePermission>().ToList();

    /// <summary>
    /// The authors the server already knows, offered while typing the author.
    /// </summary>
    public List<string> Authors
    {
        get => _authors;
        set
        {
            if (Equals(_authors, value)) return;

            _authors = value;
            OnPropertyChanged(nameof(Authors));
        }
    }

    /// <summary>
    /// The bundle of My Tabs to send as the course file.
    /// </summary>
    public LocalFileViewModel? File
    {
        get => _file;
        set
        {
            if (Equals(_file, value)) return;

            _file = value;
            ClearError(nameof(File));
            OnPropertyChanged(nameof(File));
        }
    }

    public ICommand PickFileCommand { get; }

    public UploadCourseViewModel(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        PickFileCommand = new AsyncCommand(PickFileAsync);
    }

    public UploadCourseViewModel(CourseModel course, IDialogManager dialogManager)
        : this(dialogManager)
    {
        _original = course;
        Id = course.Id;
        Author = course.Author;
        Name = course.Name;
        ReleaseDate = new DateTimeOffset(DateTime.SpecifyKind(course.ReleaseDateUtc, DateTimeKind.Utc));
        Link = course.Link ?? "";
        WriteAccess = course.WriteAccess;
    }

    private async Task PickFileAsync()
    {
        var (dialog, filePicker) = DialogFactory.FilePicker();
        if (!await _dialogManager.ShowAsync(dialog) || filePicker.SelectedFile == null)
            return;

        File = filePicker.SelectedFile;
    }

    public bool HasError()
    {
        ClearAllErrors();

        if (string.IsNullOrWhiteSpace(Id))
            AddError(nameof(Id), Renroza.Core.Localization.Common.Field_FieldRequired);
        if (string.IsNullOrWhiteSpace(Author))
            AddError(nameof(Author), Renroza.Core.Localization.Common.Field_FieldRequired);
        if (string.IsNullOrWhiteSpace(Name))
            AddError(nameof(Name), Renroza.Core.Localization.Common.Field_FieldRequired);

        // A course is a bundle; a new course needs its file, an update may keep the one it has.
        if (File == null ? !IsUpdate : !File.IsBundle)
            AddError(nameof(File), Shared.Courses_Form_BundleRequired);

        return HasErrors;
    }

    /// <summary>
    /// The metadata to send. The server computes the hash, the lesson count and the update time
    /// from the file; an update without a file keeps those of the original.
    /// </summary>
    public CourseModel GetCourse()
    {
        return new CourseModel
        {
            Id = Id.Trim(),
            Author = Author.Trim(),
            Name = Name.Trim(),
            ReleaseDateUtc = (ReleaseDate ?? DateTimeOffset.UtcNow).UtcDateTime,
            Link = Link.Trim(),
            WriteAccess = WriteAccess,
            LessonsCount = _original?.LessonsCount ?? 0,
            LastUpdatedUtc = _original?.LastUpdatedUtc ?? default,
            Hash = _original?.Hash ?? ""
        };
    }

    /// <summary>
    /// The path of the chosen bundle in the user's tablatures, or null when none was chosen.
    /// </summary>
    public string? GetFilePath(string userId)
    {
        return File == null ? null : Paths.UserTablatureFilePath(userId, File.Id);
    }
}
