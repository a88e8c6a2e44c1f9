/*
 * Turns one notification into a list row. The constructor picks the payload type from the
 * notification type, decodes it, copies the fields all change types share through SetValues, and
 * then sets the status text and the flags for that type. The row's command wraps the caller's
 * callback. GetSubmittedNotification later rebuilds a submitted notification from the row's
 * current values. Each property raises a change event only when its value really changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;

namespace Renroza.ViewModels;

/// <summary>
/// One row in the moderator's notification list, for a submission, an update or a deletion.
/// </summary>
public class SubmissionEntryViewModel : BaseViewModel
{
    /// <summary>
    /// These four are plain public fields, so assigning them raises no change event, unlike the
    /// properties below.
    /// </summary>
    public Guid NotificationId;
    public ENotificationType NotificationType;
    /// <summary>
    /// Set only through SetValues, so it stays null for any notification type outside the three
    /// handled below.
    /// </summary>
    public string TablatureId;
    public string Locale;
    
    private string _status;
    private bool _isDeleted;
    private bool _isNewSubmission;
    private bool _seen;
    private string _title;
    private string _artist;
    private string _userEmail;
    private string _userName;
    private bool _fileWasUpdated;
    private ICommand _command;

    public string Status
    {
        get => _status;
        set
        {
            // The comparison is ordinal, so a change in case alone, such as "Deleted" to
            // "deleted", counts as a change and raises the event.
            if (string.Equals(_status, value, StringComparison.Ordinal))
                return;
            
            _status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    public bool IsDeleted
    {
        get => _isDeleted;
        set
        {
            if (_isDeleted == value) return;
            _isDeleted = value;
            OnPropertyChanged(nameof(IsDeleted));
        }
    }
    
    public bool IsNewSubmission
    {
        get => _isNewSubmission;
        set
        {
            if (_isNewSubmission == value) return;
            _isNewSubmission = value;
            OnPropertyChanged(nameof(IsNewSubmission));
        }
    }

    public bool Seen
    {
        get => _seen;
        set
        {
            if (_seen == value) return;
            _seen = value;
            OnPropertyChanged(nameof(Seen));
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;
            
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string Artist
    {
        get => _artist;
        set
        {
            if (string.Equals(_artist, value, StringComparison.Ordinal))
                return;
            
            _artist = value;
            OnPropertyChanged(nameof(Artist));
        }
    }

    public string UserEmail
    {
        get => _userEmail;
        set
        {
            if (string.Equals(_userEmail, value, StringComparison.Ordinal))
                return;
            
            _userEmail = value;
            OnPropertyChanged(nameof(UserEmail));
        }
    }

    public string UserName
    {
        get => _userName;
        set
        {
            if (string.Equals(_userName, value, StringComparison.Ordinal))
                return;
            
            _userName = value;
            OnPropertyChanged(nameof(UserName));
        }
    }
    public bool FileWasUpdated
    {
        get => _fileWasUpdated;
        set
        {
            if (_fileWasUpdated == value) return;
            _fileWasUpdated = value;
            OnPropertyChanged(nameof(FileWasUpdated));
        }
    }
    
    public ICommand Command
    {
        get => _command;
        set
        {
            if (Equals(_command, value)) return;
            _command = value;
            OnPropertyChanged(nameof(Command));
        }
    }

    public SubmissionEntryViewModel()
    {
        
    }

    /// <summary>
    /// The callback runs when the row's command fires. The flags start false and are then set
    /// according to the notification type.
    /// </summary>
    public SubmissionEntryViewModel(NotificationDto notification, Func<object, Task> callback)
    {
        this.NotificationId = notification.Id;
        this.NotificationType = notification.Type;
        // The backing fields already default to false, so these setters return early and raise no
        // event on a new row.
        IsDeleted = false;
        IsNewSubmission = false;
        this.Command = new AsyncCommand(callback, false);

        // For any other type, title, status and tablature id stay unset.
        switch (this.NotificationType)
        {
            // A submission decodes its payload as TablatureSubmittedNotification and is the only
            // case that sets IsNewSubmission.
            case ENotificationType.User_TablatureSubmitted:
            {
                Status = "Submitted";
                IsNewSubmission = true;
                // Each case decodes with the generated JSON metadata for its own payload type, so
                // that type must match what the notification type says.
                var notif = notification.GetPayload<TablatureSubmittedNotification>(JsonContext.Default.TablatureSubmittedNotification);
                SetValues(notif);
                // Only submissions carry a locale, so for other types Locale stays null.
                Locale = notif.Locale ?? "";
                break;
            }
            case ENotificationType.User_TablatureUpdated:
            {
                var notif = notification.GetPayload<TablatureUpdatedNotification>(JsonContext.Default.TablatureUpdatedNotification);
                // SetValues runs before the update-specific flag, and the two write different
                // fields, so their order does not change the result.
                this.SetValues(notif);
                // Only update notifications report whether the file itself changed.
                this.FileWasUpdated = notif.FileWasUpdated;
                Status = "Updated";
                break;
            }
            case ENotificationType.User_TablatureDeleted:
            {
                var notif = notification.GetPayload<TablatureDeletedNotification>(JsonContext.Default.TablatureDeletedNotification);
                this.SetValues(notif);
                Status = "Deleted";
                // A deleted row gets IsDeleted while IsNewSubmission stays false, so the two flags
                // are never both true.
                IsDeleted = true;
                break;
            }
            
            default:
                break;
        }
    }
    
    /// <summary>
    /// Fields shared by every change notification type.
    /// </summary>
    private void SetValues(TablatureChangeNotification notif)
    {
        // Takes the shared base type, so the submitted, updated and deleted payloads all pass
        // through this one method.
        Title = notif.Title;
        Artist = notif.Artist;
        UserEmail = notif.UserEmail;
        UserName = notif.UserName;
        // TablatureId is a field, so unlike the properties above it raises no change event when
        // set here.
        TablatureId = notif.TablatureId;
    }

    /// <summary>
    /// Rebuilds a submitted notification from this row so a review dialog can be opened from it.
    /// Locale is null unless the row came from a submission.
    /// </summary>
    public TablatureSubmittedNotification GetSubmittedNotification()
    {
        // A new object is built on each call from the row's current values, so later edits to the
        // row do not reach one built earlier.
        return new TablatureSubmittedNotification()
        {
            UserEmail = this.UserEmail,
            TablatureId = this.TablatureId,
            Title = this.Title,
            Artist = this.Artist,
            UserName = this.UserName,
            Locale = this.Locale
        };
    }
}
