/*
 * Models one editable account field with edit, cancel and confirm commands. Edit remembers the
 * current value and Cancel restores it. Confirm runs local checks and then an optional
 * asynchronous validator, and only after those passes does it leave edit mode and store the value
 * as the saved one. Errors are shown as an empty entry on Value plus a shared message, and any
 * change to Value clears them again.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class AccountInformationViewModel : ErrorBaseViewModel
{
    /// <summary>
    /// Value to restore on cancel. SetValue, Edit and a successful confirm update it.
    /// </summary>
    private string _savedValue;
    /// <summary>
    /// Optional remote check that receives the proposed value. When it is null, only the local
    /// checks run.
    /// </summary>
    protected Func<string, Task<UserResult>> _isValid;
    
    public Action EditStarted
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Label
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Value
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            // Clears the error and the message on every change, so a stale error disappears as
            // soon as the user types.
            OnValueChanged();
            OnPropertyChanged();
        }
    }

    public bool IsEditing
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsLoading
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsMissing
    {
        get { return field; }
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string EditButtonText
    {
        get { return field; }
        set
        {
            if (string.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();   
        }
    } = Common.Edit;

    public ICommand EditCommand
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand CancelEditCommand
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ConfirmEditCommand
    {
        get { return field; }
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public AccountInformationViewModel()
    {
        EditCommand = new RelayCommand(Edit);
        CancelEditCommand = new RelayCommand(CancelEdit);
        ConfirmEditCommand = new RelayCommand(async void (parameter) => await ConfirmEditAsync());
    }

    public AccountInformationViewModel(string label, string value, Func<string, Task<UserResult>> isValid)
        : this()
    {
        Label = label;
        _isValid = isValid;
        SetValue(value);
    }

    /// <summary>
    /// Sets the value from outside without validating it and makes it the saved value, so a later
    /// cancel returns to it.
    /// </summary>
    public void SetValue(string value)
    {
        Value = value;
        _savedValue = value;
        SetIsMissing();
    }

    /// <summary>
    /// A null or empty value marks the field as missing and changes the button text to Add instead
    /// of Edit.
    /// </summary>
    protected virtual void SetIsMissing()
    {
        IsMissing = string.IsNullOrEmpty(Value);
        EditButtonText = IsMissing ? Common.Add : Common.Edit;
    }

    protected virtual void Edit(object parameter)
    {
        ClearAllErrors();
        _savedValue = Value;
        IsEditing = true;
        EditStarted?.Invoke();
    }

    public virtual void CancelEdit(object parameter)
    {
        ClearAllErrors();
        IsEditing = false;
        // Assigning Value here also clears the field error through OnValueChanged.
        Value = _savedValue;
    }

    protected virtual async Task ConfirmEditAsync()
    {
        await ConfirmCoreAsync();
    }

    /// <summary>
    /// Returns false without calling the validator when the local checks fail. For example, a
    /// 300-character value fails the 256 limit and the field stays in edit mode.
    /// </summary>
    protected async Task<bool> ConfirmCoreAsync()
    {
        ValidateData();
        if (HasErrors)
            return false;

        var isValid = true;
        if (_isValid != null)
        {
            IsLoading = true;
            // The delay starts before the validator is awaited, so the total wait is the longer of
            // the two. A 50 ms check therefore still shows loading for about 200 ms.
            var minDelay = Task.Delay(200); // wait a bit to avoid showing it for a split second
            var validationResult = await _isValid.Invoke(Value);
            await minDelay;
            isValid = validationResult.Success;
            // An error text is shown even when Success is true. Only Success decides whether
            // editing ends.
            if (!string.IsNullOrEmpty(validationResult.Error))
            {
                SetError(validationResult.Error);
            }
            IsLoading = false;
        }

        if (isValid)
        {
            IsEditing = false;
            _savedValue = Value;
            SetIsMissing();
        }

        return isValid;
    }

    private void OnValueChanged()
    {
        ClearError(nameof(Value));
        GenericErrorMessage = "";
    }

    /// <summary>
    /// Virtual so that subclasses can replace these checks. Earlier errors are cleared first so
    /// that only the current failure shows.
    /// </summary>
    protected virtual void ValidateData()
    {
        ClearAllErrors();
        
        if (string.IsNullOrEmpty(Value))
        {
            SetError(Common.Field_FieldRequired);
        }
        else if (Value.Length > 256)
        {
            SetError(string.Format(Common.Field_MaxLength, Label, 256));
        }
    }

    /// <summary>
    /// The per-property error carries an empty text, and the readable message goes to
    /// GenericErrorMessage.
    /// </summary>
    protected virtual void SetError(string error)
    {
        AddError(nameof(Value), ""); // required to show an error icon
        GenericErrorMessage = error;
    }
}

/// <summary>
/// Design sample whose validator returns a default result after two seconds, which keeps the
/// loading state visible.
/// </summary>
public class DesignAccountInformationViewModel : AccountInformationViewModel
{
    public DesignAccountInformationViewModel()
    {
        Label = UserAccount.Email;
        Value = "user@example.com";
        _isValid = async (value) =>
        {
            await Task.Delay(2000);
            return new UserResult();
        };
    }
}

/// <summary>
/// Design sample showing the error state, with an error icon entry and a message.
/// </summary>
public class DesignAccountInformationViewModel_Error : AccountInformationViewModel
{
    public DesignAccountInformationViewModel_Error()
    {
        Label = UserAccount.Email;
        Value = "user@example.com";
        AddError(nameof(Value), "");
        GenericErrorMessage = "Ce champ ne peut pas être vide";
    }
}

/// <summary>
/// Design sample with an empty value. SetIsMissing marks it as missing and sets the button text to
/// Add.
/// </summary>
public class DesignAccountInformationViewModel_Missing : AccountInformationViewModel
{
    public DesignAccountInformationViewModel_Missing()
    {
        Label = UserAccount.Username;
        Value = "";
        SetIsMissing();
    }
}
