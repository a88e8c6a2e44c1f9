/*
 * Extends the publish-file dialog model with an admin review step: it shows who submitted a
 * tablature, offers accept or reject with a reason phrase, and validates that decision. The
 * payload constructor stores the submitter's email, wires two clipboard commands, switches the
 * base dialog to admin update mode and fills its fields from the tablature. Each property setter
 * raises a change notification only when the value really changes, comparing strings ordinally.
 * HasError rebuilds all errors from scratch on each call, so it can be called repeatedly.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Localization;
using Renroza.Services;

namespace Renroza.ViewModels;

public class ReviewFileViewModel : PublishFileViewModel
{
    /// <summary>
    /// Kept apart from PublishedBy, which joins name and email, so the copy command can put the
    /// bare email on the clipboard.
    /// </summary>
    private string _email;
    private PublishedTablatureDto _tablature;
    private bool _acceptSubmission;
    private bool _rejectSubmission;
    private string _publishedBy;
    private string _userLanguage;
    private string _message;
    private string _submissionErrorMessage;
    private ICommand _copyEmailCommand;
    private ICommand _copyIdCommand;
    private bool _copyEmailSuccess;
    private bool _copyIdSuccess;
    private bool _requestClose;

    /// <summary>
    /// Nothing here makes this and RejectSubmission exclusive; HasError treats either one, or both,
    /// as a decision made.
    /// </summary>
    public bool AcceptSubmission
    {
        get => _acceptSubmission;
        set
        {
            if (_acceptSubmission == value) return;
            _acceptSubmission = value;
            OnPropertyChanged(nameof(AcceptSubmission));
        }
    }

    public bool RejectSubmission
    {
        get => _rejectSubmission;
        set
        {
            if (_rejectSubmission == value) return;
            _rejectSubmission = value;
            OnPropertyChanged(nameof(RejectSubmission));
        }
    }

    /// <summary>
    /// Built in the payload constructor as name, " | ", then email.
    /// </summary>
    public string PublishedBy
    {
        get => _publishedBy;
        set
        {
            if (string.Equals(_publishedBy, value, StringComparison.Ordinal))
                return;
            
            _publishedBy = value;
            OnPropertyChanged(nameof(PublishedBy));
        }
    }
    /// <summary>
    /// Set to "" when the notification carries no locale.
    /// </summary>
    public string UserLanguage
    {
        get => _userLanguage;
        set
        {
            if (string.Equals(_userLanguage, value, StringComparison.Ordinal))
                return;
            
            _userLanguage = value;
            OnPropertyChanged(nameof(UserLanguage));
        }
    }

    /// <summary>
    /// Reason phrase; HasError requires it only when RejectSubmission is set.
    /// </summary>
    public string Message
    {
        get => _message;
        set
        {
            if (string.Equals(_message, value, StringComparison.Ordinal))
                return;
            
            _message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    /// <summary>
    /// Holds the summary text for a missing Id or a missing decision; a missing reason phrase is
    /// reported through AddError instead and leaves this empty.
    /// </summary>
    public string SubmissionErrorMessage
    {
        get => _submissionErrorMessage;
        set
        {
            if (string.Equals(_submissionErrorMessage, value, StringComparison.Ordinal))
                return;
            
            _submissionErrorMessage = value;
            OnPropertyChanged(nameof(SubmissionErrorMessage));
        }
    }

    public ICommand CopyEmailCommand
    {
        get => _copyEmailCommand;
        set
        {
            if (Equals(_copyEmailCommand, value)) return;
            _copyEmailCommand = value;
            OnPropertyChanged(nameof(CopyEmailCommand));
        }
    }

    public ICommand CopyIdCommand
    {
        get => _copyIdCommand;
        set
        {
            if (Equals(_copyIdCommand, value)) return;
            _copyIdCommand = value;
            OnPropertyChanged(nameof(CopyIdCommand));
        }
    }

    /// <summary>
    /// Set by CopyEmailAsync and cleared again about one second later.
    /// </summary>
    public bool CopyEmailSuccess
    {
        get => _copyEmailSuccess;
        set
        {
            if (_copyEmailSuccess == value) return;
            _copyEmailSuccess = value;
            OnPropertyChanged(nameof(CopyEmailSuccess));
        }
    }

    public bool CopyIdSuccess
    {
        get => _copyIdSuccess;
        set
        {
            if (_copyIdSuccess == value) return;
            _copyIdSuccess = value;
            OnPropertyChanged(nameof(CopyIdSuccess));
        }
    }
    
    public bool RequestClose
    {
        get => _requestClose;
        set
        {
            if (_requestClose == value) return;
            _requestClose = value;
            OnPropertyChanged(nameof(RequestClose));
        }
    }

    /// <summary>
    /// Leaves the commands and the private fields null; DesignReviewFileViewModel builds on this
    /// and assigns its own values.
    /// </summary>
    public ReviewFileViewModel()
    {
        
    }

    /// <summary>
    /// The notification is dereferenced directly, so it must not be null.
    /// </summary>
    public ReviewFileViewModel(PublishedTablatureDto tablature, TablatureSubmittedNotification notification)
    {
        _email = notification.UserEmail;
        _tablature = tablature;
        
        CopyEmailCommand = new AsyncCommand(CopyEmailAsync, false);
        CopyIdCommand = new AsyncCommand(CopyUserIdAsync, false);
        
        IsAdminMode = true;
        MustSelectFile = false;
        WantsToUpdateFile = true;
        PublishedBy = notification.UserName + " | " + notification.UserEmail;
        UserLanguage = notification.Locale ?? "";

        DialogTitle = "Review Tablature";
        ShowSubheader = false;
        
        // Fields are filled before IsVisible is set, so bindings see a filled form once the view
        // becomes visible.
        PopulateFields(tablature);
        IsVisible = true;
    }
    
    /// <summary>
    /// The command parameter is ignored; if the clipboard call throws, the success flag is never
    /// set.
    /// </summary>
    private async Task CopyEmailAsync(object parameter)
    {
        await IoC.Clipboard.CopyAsync(_email);
        CopyEmailSuccess = true;
        await Task.Delay(1000);
        CopyEmailSuccess = false;
    }
    
    private async Task CopyUserIdAsync(object parameter)
    {
        // Copies this model's Id property, the value HasError requires to be non-empty.
        await IoC.Clipboard.CopyAsync(this.Id);
        CopyIdSuccess = true;
        await Task.Delay(1000);
        CopyIdSuccess = false;
    }

    /// <summary>
    /// The first three checks are exclusive, so only the first failure is reported. For example,
    /// Reject set with Message "" gives only the reason-phrase error. The accept branch runs
    /// separately: with Accept set and Id empty, the Id error and the validator errors are both
    /// applied.
    /// </summary>
    public override bool HasError()
    {
        ResetErrors();
        SubmissionErrorMessage = "";
        
        if (string.IsNullOrEmpty(Id))
        {
            AddError(nameof(Id), "");
            SubmissionErrorMessage = "Id can't be null.";
        }
        else if (AcceptSubmission == false && RejectSubmission == false)
        {
            AddError(nameof(AcceptSubmission), "");
            SubmissionErrorMessage = "Decision (accept/reject) is required.";
        }
        else if (RejectSubmission && string.IsNullOrEmpty(Message))
        {
            AddError(nameof(Message), "Reason phrase is required if you reject the tablature.");
        }
        
        if (AcceptSubmission)
        {
            // The upload form is validated in admin mode, since IsAdminMode is true for both
            // constructors shown.
            var errors = TablatureUploadValidator.GetErrors(GetTablatureUploadForm(), IsAdminMode);
            SetErrors(errors);
        }
        
        return HasErrors;
    }
}
