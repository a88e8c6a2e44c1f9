/*
 * Holds the state of one open tablature file as a bindable view model: identity, source, name,
 * folder, access token, edit permissions, dirty flag and version counter. Each property setter
 * compares against the stored value and raises a change notification only when it differs; strings
 * are compared ordinally. SetAccess turns the Access permission and the user's premium status into
 * the three edit flags. HasUnsavedChanges reports dirtiness only while CanEdit is true, so the
 * flags SetAccess produces decide which files count as having changes to save. MarkDirty sets the
 * dirty flag and bumps Version together.
 */
using Renroza.Core;
using System;
using System.Text.Json.Serialization;

namespace Renroza.ViewModels;

/// <summary>
/// Pairs a submitted-tablature notification, which may be null, with a notification id; both are
/// public fields, not notifying properties.
/// </summary>
public class PendingReviewData
{
    public TablatureSubmittedNotification? Notification;
    public Guid NotificationId;
}

public class OpenFileInfo : BaseViewModel
{
    /// <summary>
    /// Each instance starts with a fresh GUID string, which IsSame uses as its identity. Instances
    /// created separately never compare as the same unless Id is assigned.
    /// </summary>
    private string _id = Guid.NewGuid().ToString();
    private string _relevantId;
    private OpenFileSource _source;
    private string _fileName;
    private string _accessToken;
    private string _folderId;
    private bool _canEdit = true;
    private bool _canEditStructure = true;
    private bool _canEditIfPremium = true;
    private bool _hasChangesToSave;
    /// <summary>
    /// Access, PublishedTablature and ReviewData are plain fields, so changing them raises no
    /// PropertyChanged; Access takes effect only when SetAccess runs.
    /// </summary>
    public TablatureWritePermission Access;
    public PublishedTablatureDto? PublishedTablature;
    public PendingReviewData? ReviewData;
    private int _version;

    public string Id
    {
        get => _id;
        set
        {
            if (!String.Equals(_id, value, StringComparison.Ordinal))
            {
                _id = value;
                OnPropertyChanged();
            }
        }
    }
    public string RelevantId
    {
        get => _relevantId;
        set
        {
            if (!String.Equals(_relevantId, value, StringComparison.Ordinal))
            {
                _relevantId = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Derived from FileSource and excluded from JSON serialization.
    /// </summary>
    [JsonIgnore]
    public bool IsCourse => FileSource == OpenFileSource.Course;

    public OpenFileSource FileSource
    {
        get => _source;
        set
        {
            if (_source == value)
            {
                return;
            }

            _source = value;
            // IsCourse has no backing field, so the FileSource setter raises its notification
            // here; without it, bindings to IsCourse would not refresh.
            OnPropertyChanged("IsCourse");
            OnPropertyChanged();
        }
    }

    public string FileName
    {
        get => _fileName;
        set
        {
            if (!String.Equals(_fileName, value, StringComparison.Ordinal))
            {
                _fileName = value;
                OnPropertyChanged();
            }
        }
    }

    public string AccessToken
    {
        get => _accessToken;
        set
        {
            if (!String.Equals(_accessToken, value, StringComparison.Ordinal))
            {
                _accessToken = value;
                OnPropertyChanged();
            }
        }
    }

    public string FolderId
    {
        get => _folderId;
        set
        {
            if (!String.Equals(_folderId, value, StringComparison.Ordinal))
            {
                _folderId = value;
                OnPropertyChanged();
            }
        }
    }

    public bool CanEdit
    {
        get => _canEdit;
        set
        {
            if (_canEdit == value)
            {
                return;
            }

            _canEdit = value;
            OnPropertyChanged();
        }
    }

    public bool CanEditStructure
    {
        get => _canEditStructure;
        set
        {
            if (_canEditStructure == value)
            {
                return;
            }

            _canEditStructure = value;
            OnPropertyChanged();
        }
    }

    public bool CanEditIfPremium
    {
        get => _canEditIfPremium;
        set
        {
            if (_canEditIfPremium == value)
            {
                return;
            }

            _canEditIfPremium = value;
            OnPropertyChanged();
        }
    }

    public bool HasChangesToSave
    {
        get => _hasChangesToSave;
        set
        {
            if (_hasChangesToSave == value)
            {
                return;
            }

            _hasChangesToSave = value;
            OnPropertyChanged();
        }
    }

    public int Version
    {
        get => _version;
        set
        {
            if (_version == value)
            {
                return;
            }

            _version = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True only for a LocalFile source that also has a non-null, non-empty RelevantId.
    /// </summary>
    public bool IsLocalFile()
    {
        return FileSource == OpenFileSource.LocalFile && !String.IsNullOrEmpty(RelevantId);
    }

    public bool IsSame(OpenFileInfo other)
    {
        // Compares the Id strings by value; a null other throws NullReferenceException.
        return other.Id == Id;
    }

    public void MarkDirty()
    {
        HasChangesToSave = true;
        // Version increases on every call, even when HasChangesToSave was already true, so it
        // counts edits rather than clean-to-dirty transitions.
        Version++;
    }

    public bool HasUnsavedChanges()
    {
        // A file that cannot be edited reports no unsaved changes even when HasChangesToSave is
        // true.
        if (!CanEdit)
        {
            return false;
        }

        return HasChangesToSave;
    }

    public void SetAccess(bool hasPremium)
    {
        // This is reset first so that only CanNeverEdit ends with CanEditIfPremium false. For an
        // Access value outside the four cases, CanEdit and CanEditStructure keep their previous
        // values.
        CanEditIfPremium = true;
        switch (Access)
        {
            case TablatureWritePermission.CanNeverEdit:
                CanEdit = false;
                CanEditStructure = false;
                CanEditIfPremium = false;
                break;
            case TablatureWritePermission.CanEditIfPremium:
                CanEdit = hasPremium;
                CanEditStructure = hasPremium;
                break;
            case TablatureWritePermission.CanAlwaysEdit:
                CanEdit = true;
                CanEditStructure = true;
                break;
            // With hasPremium false, FreeEdit yields CanEdit true and CanEditStructure false,
            // whereas CanEditIfPremium yields both false.
            case TablatureWritePermission.FreeEdit:
                CanEdit = true;
                CanEditStructure = hasPremium;
                break;
        }
    }
}
