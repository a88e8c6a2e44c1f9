/*
 * View model for the sign-up form, holding username, password and confirmation along with the
 * inherited Email. Editing a field clears some or all of that field's errors. Registering first
 * re-validates every field locally and calls UserManager only if no errors remain. Errors that
 * come back from the server are routed to the matching fields or to the shared generic message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services;

namespace Renroza.ViewModels;

public class SignUpViewModel : AuthenticationPageViewModel
{
    /// <summary>
    /// Leaves _userManager and all four commands null; a subclass must assign the commands itself.
    /// </summary>
    public SignUpViewModel() { }

    public SignUpViewModel(UserManager userManager)
    {
        _userManager = userManager;

        RegisterCommand = new AsyncCommand(RegisterAsync, true);
        LoginPageCommand = new RelayCommand(() => RequestAuthenticationPage?.Invoke(AppPage.Login));
        TermsOfUseCommand = new UriCommand(Localization.Link.TermsOfUse);
        PrivacyCommand = new UriCommand(Localization.Link.Privacy);
    }


    #region Properties

    public string Username
    {
        get => _username;
        set
        {
            if (_username == value)
                return;
            _username = value;
            OnUsernameChanged();
            OnPropertyChanged();
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            if (_password == value)
                return;

            _password = value;
            OnPasswordChanged();
            OnPropertyChanged();
        }
    }

    public string ConfirmPassword
    {
        get => _confirmPassword;
        set
        {
            if (_confirmPassword == value)
                return;
            _confirmPassword = value;
            OnConfirmPasswordChanged();
            OnPropertyChanged();
        }
    }

    public BoolString CharRequirement
    {
        get => _charRequirement;
        set
        {
            if (Equals(_charRequirement, value))
                return;
            _charRequirement = value;
            OnPropertyChanged();
        }
    }

    public ICommand RegisterCommand
    {
        get => _registerCommand;
        set
        {
            if (Equals(_registerCommand, value))
                return;
            _registerCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand LoginPageCommand
    {
        get => _loginPageCommand;
        set
        {
            if (Equals(_loginPageCommand, value))
                return;
            _loginPageCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand TermsOfUseCommand
    {
        get => _termsOfUseCommand;
        set
        {
            if (Equals(_termsOfUseCommand, value))
                return;
            _termsOfUseCommand = value;
            OnPropertyChanged();
        }
    }

    public ICommand PrivacyCommand
    {
        get => _privacyCommand;
        set
        {
            if (Equals(_privacyCommand, value))
                return;
            _privacyCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Fields

    readonly UserManager _userManager;

    string _username;
    string _password;
    string _confirmPassword;
    /// <summary>
    /// Pairs the password length requirement text with a flag that OnPasswordChanged keeps current.
    /// </summary>
    BoolString _charRequirement = new(SignUpValidator.PasswordReq_Length);

    ICommand _registerCommand;
    ICommand _loginPageCommand;
    ICommand _termsOfUseCommand;
    ICommand _privacyCommand;

    #endregion

    #region Event handlers

    /// <summary>
    /// Clears every Username error, including ones returned by the server, as soon as the user
    /// edits it.
    /// </summary>
    void OnUsernameChanged()
    {
        ClearError(nameof(Username));
    }

    /// <summary>
    /// Removes only the required-field error, plus the too-short error once the length reaches 8;
    /// any other password errors stay until the next validation. For example, "abcdefg" (7) leaves
    /// the flag false, and "abcdefgh" (8) sets it true.
    /// </summary>
    void OnPasswordChanged()
    {
        RemoveError(nameof(Password), Common.Field_FieldRequired);

        CharRequirement.Boolean = Password.Length >= 8;
        if (CharRequirement.Boolean)
            RemoveError(nameof(Password), SignUpValidator.PasswordError_TooShort());
    }

    void OnConfirmPasswordChanged()
    {
        ClearError(nameof(ConfirmPassword));
    }

    /// <summary>
    /// Runs local validation first, so no request is sent while a field is invalid. IsLoading
    /// covers only the awaited call, and a null result needs no further handling here.
    /// </summary>
    async Task RegisterAsync()
    {
        if (ModelHasError())
            return;

        IsLoading = true;
        SignUpErrors? errors = await _userManager.RegisterAsync(new SignUpRequest
        {
            Email = Email,
            Password = Password,
            Username = Username
        });
        IsLoading = false;

        if (errors != null) DispatchErrors(errors);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Maps each server error key to a form property: DisplayName goes to Username, while Email and
    /// Password map to fields of the same name. General messages are collected, with empty ones
    /// skipped, and then joined on new lines into GenericErrorMessage. GenericErrorMessage is left
    /// unchanged when there are none, and keys not listed are ignored.
    /// </summary>
    void DispatchErrors(SignUpErrors errors)
    {
        var generalErrors = new List<string>();

        foreach (var kvp in errors.Errors)
        {
            switch (kvp.Key)
            {
                case global::Renroza.Core.API.SignupField.DisplayName:
                    AddError(nameof(Username), kvp.Value);
                    break;
                case global::Renroza.Core.API.SignupField.Email:
                    AddError(nameof(Email), kvp.Value);
                    break;
                case global::Renroza.Core.API.SignupField.Password:
                    AddError(nameof(Password), kvp.Value);
                    break;
                case global::Renroza.Core.API.SignupField.General:
                    if (!string.IsNullOrEmpty(kvp.Value))
                        generalErrors.Add(kvp.Value);
                    break;
            }
        }

        if (generalErrors.Count > 0)
            GenericErrorMessage = string.Join(Environment.NewLine, generalErrors);
    }

    /// <summary>
    /// Clears all errors and then checks each field again, so the result reflects only the current
    /// values. Email and Username are required (not null, empty or whitespace) and may be at most
    /// 128 characters; a length of 129, for example, adds a max-length error. Password rules are
    /// delegated to SignUpValidator, where a null result means no error.
    /// </summary>
    bool ModelHasError()
    {
        ClearAllErrors();

        // Email
        if (string.IsNullOrEmpty(Email) || string.IsNullOrWhiteSpace(Email))
            AddError(nameof(Email), Common.Field_FieldRequired);
        else if (Email.Length > 128)
            AddError(nameof(Email), string.Format(Common.Field_MaxLength, UserAccount.Email, 128));

        // Username
        if (string.IsNullOrEmpty(Username) || string.IsNullOrWhiteSpace(Username))
            AddError(nameof(Username), Common.Field_FieldRequired);
        else if (Username.Length > 128)
            AddError(nameof(Username), string.Format(Common.Field_MaxLength, UserAccount.Username, 128));

        // Password
        string? passwordError = SignUpValidator.GetError_Password(Password, false);
        if (passwordError != null)
            AddError(nameof(Password), passwordError);

        // Confirm Password
        string? confirmPasswordError = SignUpValidator.GetError_ConfirmPassword(ConfirmPassword, Password);
        if (confirmPasswordError != null)
            AddError(nameof(ConfirmPassword), confirmPasswordError);

        // HasErrors comes from the base class and reflects the errors added above.
        return HasErrors;
    }

    #endregion
}
