/*
 * Backs the dialog that publishes one of the user's tablatures to the online library or updates
 * one already published. The publishing constructor may start from a local file and requires one;
 * the updating constructor fills the fields from the published record and keeps its file unless
 * the user picks another. SelectFileCommand opens a file picker through the dialog manager, and
 * SetFile copies the choice into the form. HasError clears old errors, checks the file, and runs
 * TablatureUploadValidator on the same form that GetTablatureUploadForm builds; SetErrors places
 * each error on its field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Core.TabLibrary;
using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// Publish form shown in a dialog: the file to publish (one of the user's tablatures) and the
/// information the library shows about it. The same form updates a published tablature, where
/// choosing a new file is optional, and, in admin mode, files the tablature under a scale filter.
/// </summary>
public class PublishFileViewModel : ErrorBaseViewModel, IDialogContent, ITagsHost
{
    /// <summary>
    /// Null after the parameterless constructor, in which case SelectFileAsync does nothing.
    /// </summary>
    private readonly IDialogManager? _dialogManager;

    private string _dialogTitle = "";
    private bool _showSubheader = true;
    private bool _isAdminMode;
    private bool _mustSelectFile;
    private bool _wantsToUpdateFile;
    private LocalFileViewModel? _selectedFile;
    private string _id = "";
    private string _title = "";
    private string _artist = "";
    private string _scale = "";
    private string _scaleFilter = "";
    private List<string> _existingScaleFilters = new();
    private Difficulty _difficulty = Difficulty.Easy;
    private bool _isFree;
    private bool _isHiddenGem;
    private bool _isVisible = true;
    private string _comment = "";
    private ObservableCollection<string> _tags = new();

    public string DialogTitle { get => _dialogTitle; set => Set(ref _dialogTitle, value); }
    public bool ShowSubheader { get => _showSubheader; set => Set(ref _showSubheader, value); }
    public bool IsAdminMode { get => _isAdminMode; set => Set(ref _isAdminMode, value); }
    /// <summary>
    /// True when publishing: a file must be chosen. False when updating: the published file stays
    /// unless a new one is chosen.
    /// </summary>
    public bool MustSelectFile { get => _mustSelectFile; set => Set(ref _mustSelectFile, value); }
    /// <summary>
    /// Decides whether GetFilePath returns a path: publishing sets it true, updating starts it
    /// false, and SetFile turns it on.
    /// </summary>
    public bool WantsToUpdateFile { get => _wantsToUpdateFile; set => Set(ref _wantsToUpdateFile, value); }
    public LocalFileViewModel? SelectedFile
    {
        get => _selectedFile;
        set
        {
            // Only a non-null file clears the error; setting it back to null leaves the error for
            // HasError to raise again.
            if (Set(ref _selectedFile, value) && value != null)
                ClearError(nameof(SelectedFile));
        }
    }
    public string Id { get => _id; set => Set(ref _id, value); }
    public string Title { get => _title; set => Set(ref _title, value); }
    public string Artist { get => _artist; set => Set(ref _artist, value); }
    public string Scale { get => _scale; set => Set(ref _scale, value); }
    public string ScaleFilter { get => _scaleFilter; set => Set(ref _scaleFilter, value); }
    public List<string> ExistingScaleFilters { get => _existingScaleFilters; set => Set(ref _existingScaleFilters, value); }
    public Difficulty Difficulty { get => _difficulty; set => Set(ref _difficulty, value); }
    /// <summary>
    /// Every Difficulty value, in the enum's declaration order, for the difficulty picker.
    /// </summary>
    public List<Difficulty> Difficulties { get; } = Enum.GetValues<Difficulty>().ToList();
    public bool IsFree { get => _isFree; set => Set(ref _isFree, value); }
    public bool IsHiddenGem { get => _isHiddenGem; set => Set(ref _isHiddenGem, value); }
    public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }
    public string Comment { get => _comment; set => Set(ref _comment, value); }
    public ObservableCollection<string> Tags { get => _tags; set => Set(ref _tags, value); }

    public ICommand SelectFileCommand { get; }

    public PublishFileViewModel()
    {
        // Every instance has the command, but it opens a picker only when a constructor has given
        // a dialog manager.
        SelectFileCommand = new AsyncCommand(SelectFileAsync);
    }

    /// <summary>
    /// Publishing: the form starts from the chosen tablature, or from none when the user still has
    /// to pick one.
    /// </summary>
    public PublishFileViewModel(LocalFileViewModel? localFile, bool isAdmin, IDialogManager dialogManager) : this()
    {
        _dialogManager = dialogManager;
        IsAdminMode = isAdmin;
        MustSelectFile = true;
        WantsToUpdateFile = true;
        DialogTitle = Library.UploadDialog_Title;
        // With no file, title and scale start empty and MustSelectFile makes HasError ask for one.
        if (localFile != null)
            SetFile(localFile);
    }

    /// <summary>
    /// Updating: the form starts from the published tablature.
    /// </summary>
    public PublishFileViewModel(PublishedTablatureDto tablature, bool isAdmin, IDialogManager dialogManager) : this()
    {
        _dialogManager = dialogManager;
        IsAdminMode = isAdmin;
        MustSelectFile = false;
        WantsToUpdateFile = false;
        DialogTitle = Library.UpdateDialog_Title;
        // Id is filled only here, so the update form carries the record's Id; when publishing it
        // stays "" and GetTablatureUploadForm sends null.
        PopulateFields(tablature);
    }

    protected void PopulateFields(PublishedTablatureDto tablature)
    {
        Id = tablature.Id;
        Title = tablature.Title;
        Artist = tablature.Artist;
        Scale = tablature.Scale;
        ScaleFilter = tablature.ScaleFilter;
        Difficulty = tablature.Difficulty;
        IsFree = tablature.IsFree;
        IsHiddenGem = tablature.IsHiddenGem;
        IsVisible = tablature.IsVisible;
        Comment = tablature.Comment ?? "";
        // A null comment or tag list becomes empty, and Tags is a new collection built from the
        // record's tags, so adding or removing tags leaves the record's own list as it was.
        Tags = new ObservableCollection<string>(tablature.Tags ?? []);
    }

    /// <summary>
    /// A chosen file fills the title and scale only where they are still empty.
    /// </summary>
    private void SetFile(LocalFileViewModel file)
    {
        SelectedFile = file;
        WantsToUpdateFile = true;
        // Text already present wins: updating "Song A" with a file named "Song B" keeps "Song A",
        // while an empty or blank title takes "Song B".
        if (string.IsNullOrWhiteSpace(Title))
            Title = file.Name;
        if (string.IsNullOrWhiteSpace(Scale))
            Scale = file.Scale;
    }

    private async Task SelectFileAsync()
    {
        if (_dialogManager == null)
            return;

        // The call waits until the picker closes; closing it with no choice leaves SelectedFile
        // null on the picker, and the form stays as it was.
        var (dialog, filePicker) = DialogFactory.FilePicker();
        await _dialogManager.ShowAsync(dialog);
        if (filePicker.SelectedFile != null)
            SetFile(filePicker.SelectedFile);
    }

    public TablatureUploadForm GetTablatureUploadForm()
    {
        // An empty Id becomes null. Title, artist, scale and filter are trimmed, but Comment is
        // sent as typed, and Tags is copied into a new list.
        return new TablatureUploadForm
        {
            Id = string.IsNullOrEmpty(Id) ? null : Id,
            Title = Title?.Trim() ?? "",
            Artist = Artist?.Trim() ?? "",
            Scale = Scale?.Trim() ?? "",
            ScaleFilter = ScaleFilter?.Trim() ?? "",
            Difficulty = Difficulty,
            IsFree = IsFree,
            IsHiddenGem = IsHiddenGem,
            IsVisible = IsVisible,
            Comment = Comment,
            Tags = Tags.ToList()
        };
    }

    /// <summary>
    /// The chosen tablature's file on disk, or "" when no new file is sent.
    /// </summary>
    public string GetFilePath(string userId)
    {
        // "" means no file is sent: when updating without a new choice, or when none is chosen.
        // The path is built from the user id and the chosen tablature's Id, not from its name.
        if (!WantsToUpdateFile || SelectedFile == null)
            return "";
        return Paths.UserTablatureFilePath(userId, SelectedFile.Id);
    }

    /// <summary>
    /// Shows each error on the field it is about; the list is the one the validator and the online
    /// service give.
    /// </summary>
    public void SetErrors(List<TablatureUploadError> errors)
    {
        // Each error becomes one property and one message; length errors put the field's label and
        // the validator's maximum into the Field_MaxLength text. An error with no case of its own
        // goes to GenericErrorMessage instead of a field.
        foreach (var error in errors)
        {
            (string property, string message) = error switch
            {
                TablatureUploadError.TitleRequired => (nameof(Title), Common.Field_FieldRequired),
                TablatureUploadError.TitleMaxLength => (nameof(Title), string.Format(Common.Field_MaxLength, Library.UploadDialog_TitleLabel, TablatureUploadValidator.TitleMaxLength)),
                TablatureUploadError.ArtistRequired => (nameof(Artist), Common.Field_FieldRequired),
                TablatureUploadError.ArtistMaxLength => (nameof(Artist), string.Format(Common.Field_MaxLength, Library.UploadDialog_ArtistLabel, TablatureUploadValidator.ArtistMaxLength)),
                TablatureUploadError.ScaleRequired => (nameof(Scale), Common.Field_FieldRequired),
                TablatureUploadError.ScaleMaxLength => (nameof(Scale), string.Format(Common.Field_MaxLength, Library.UploadDialog_ScaleLabel, TablatureUploadValidator.ScaleMaxLength)),
                TablatureUploadError.ScaleFilterRequired => (nameof(ScaleFilter), Common.Field_FieldRequired),
                TablatureUploadError.ScaleFilterMaxLength => (nameof(ScaleFilter), string.Format(Common.Field_MaxLength, Library.UploadDialog_ScaleFilterLabel, TablatureUploadValidator.ScaleFilterMaxLength)),
                TablatureUploadError.DifficultyRequired => (nameof(Difficulty), Common.Field_FieldRequired),
                TablatureUploadError.CommentMaxLength => (nameof(Comment), string.Format(Common.Field_MaxLength, Library.UploadDialog_CommentLabel, TablatureUploadValidator.CommentMaxLength)),
                TablatureUploadError.MaxCategories => (nameof(Tags), string.Format(Library.UploadError_MaxCategories, TablatureUploadValidator.MaxCategories)),
                TablatureUploadError.FileRequired => (nameof(SelectedFile), Library.UploadError_FileRequired),
                _ => (nameof(GenericErrorMessage), Library.UploadError_MetadataRequired)
            };
            // The generic message is set, not added, so several unmatched errors leave a single
            // message, which is the same text for all of them.
            if (property == nameof(GenericErrorMessage))
                GenericErrorMessage = message;
            else
                AddError(property, message);
        }
    }

    public void ResetErrors()
    {
        ClearAllErrors();
    }

    /// <summary>
    /// Errors are cleared first so a field the user has fixed loses its old message; the file check
    /// is added before the validator's errors, and HasErrors then reports whether any were added.
    /// </summary>
    public virtual bool HasError()
    {
        ResetErrors();
        // When updating, MustSelectFile is false, so having no file chosen is not an error.
        if (MustSelectFile && SelectedFile == null)
            AddError(nameof(SelectedFile), Library.UploadError_FileRequired);
        SetErrors(TablatureUploadValidator.GetErrors(GetTablatureUploadForm(), IsAdminMode));
        return HasErrors;
    }

    public void AddTag(string tag)
    {
        tag = tag.Trim();
        // Blank tags are dropped and duplicates are checked ignoring case: with "Jazz" present, "
        // jazz " is trimmed to "jazz" and not added.
        if (tag.Length > 0 && !Tags.Contains(tag, StringComparer.OrdinalIgnoreCase))
            Tags.Add(tag);
    }

    public void RemoveTag(string tag)
    {
        // Removal uses plain, case-sensitive string equality, and a tag that is not in the list
        // changes nothing.
        Tags.Remove(tag);
    }
}
