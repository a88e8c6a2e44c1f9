/*
 * Confirms the signed-in user's email with a typed verification code, or asks the server to resend
 * that code. The confirm path clears errors, requires a code, raises IsLoading around
 * UserManager.ConfirmEmailAsync, and shows the first returned error on the VerificationCode field.
 * The resend path posts Email and reports the outcome as a toast or through the result's Notify.
 * The parameterless constructor only installs DummyCommand instances and leaves every service
 * null.
 */
using Renroza.Core.Localization;
using Renroza.Services;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class ConfirmEmailViewModel : AuthenticationPageViewModel
    {
        private readonly UserManager _userManager;
        private readonly ApiClient _apiClient;
        private readonly Services.Notification.ToastManager _toastManager;
        private string _verificationCode;
        private ICommand _confirmEmailCommand;
        private ICommand _sendConfirmationEmailCommand;

        public string VerificationCode
        {
            get => _verificationCode;
            set
            {
                if (string.Equals(_verificationCode, value, System.StringComparison.Ordinal))
                    return;

                _verificationCode = value;
                // Editing the code drops its stale validation error before the change is
                // announced.
                OnVerificationCodeChanged();
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmEmailCommand
        {
            get => _confirmEmailCommand;
            set
            {
                if (Equals(_confirmEmailCommand, value))
                    return;
                _confirmEmailCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SendConfirmationEmailCommand
        {
            get => _sendConfirmationEmailCommand;
            set
            {
                if (Equals(_sendConfirmationEmailCommand, value))
                    return;
                _sendConfirmationEmailCommand = value;
                OnPropertyChanged();
            }
        }

        public ConfirmEmailViewModel()
        {
            ConfirmEmailCommand = new DummyCommand();
            SendConfirmationEmailCommand = new DummyCommand();
        }

        public ConfirmEmailViewModel(UserManager userManager, ApiClient apiClient, Services.Notification.ToastManager toastNotification)
        {
            _userManager = userManager;
            _apiClient = apiClient;
            _toastManager = toastNotification;
            ConfirmEmailCommand = new AsyncCommand(ConfirmEmailAsync, observeCanExecute: false);
            SendConfirmationEmailCommand = new AsyncCommand(SendConfirmationEmailAsync);

            // The full constructor reads userManager.User, so that user must already exist.
            // Pre-filling Email matters because AuthenticationViewModel.SetPage only copies the
            // previous page's email onto a page whose Email is still empty.
            Email = userManager.User.Email;
        }

        private void OnVerificationCodeChanged()
        {
            ClearError(nameof(VerificationCode));
        }

        public async Task ConfirmEmailAsync(object parameter)
        {
            // Errors left from an earlier attempt are cleared first, so the HasErrors check below
            // reflects only this run's validation.
            ClearAllErrors();

            // A code of only whitespace, such as "   ", counts as missing.
            if (string.IsNullOrEmpty(VerificationCode) || string.IsNullOrWhiteSpace(VerificationCode))
            {
                AddError(nameof(VerificationCode), Common.Field_FieldRequired);
            }

            if (HasErrors)
                return;

            IsLoading = true;

            var result = await _userManager.ConfirmEmailAsync(VerificationCode);

            IsLoading = false;

            if (result is not null)
            {
                // FirstOrDefault("") returns "" for an empty Errors list, so no field error is
                // added. With ["Code expired", "x"] only "Code expired" is shown. A null result
                // adds nothing.
                var verificationCodeError = result.Errors.FirstOrDefault("");
                if (!string.IsNullOrEmpty(verificationCodeError))
                {
                    AddError(nameof(VerificationCode), verificationCodeError);
                }
            }
        }

        private async Task SendConfirmationEmailAsync(object parameter)
        {
            // Sends the current Email, which may differ from the pre-filled value if the user
            // edited it.
            var result = await _apiClient.PostAsync("api/send-verification-code", Email);

            if (result.IsSuccess)
            {
                var message = string.Format(UserAccount.ConfirmEmail_Resend_Success, Email);
                _toastManager.Success(message, 3);
            }
            else
            {
                // Failure reporting is left entirely to the result's Notify.
                result.Notify();
            }
        }
    }
}
