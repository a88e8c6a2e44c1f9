/*
 * Asks the server to send password-reset instructions to the entered email. The command clears
 * errors, requires a non-blank Email, and raises IsLoading around the post. On success it shows a
 * toast and asks the host to switch back to Login through RequestAuthenticationPage; otherwise the
 * result's Notify reports the failure. The full constructor leaves BackCommand unset, and
 * AuthenticationViewModel.SetPage assigns its own BackCommand to this page.
 */
using Renroza.Core.Localization;
using Renroza.Services;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class ForgotPasswordViewModel : AuthenticationPageViewModel
    {
        private readonly ApiClient _apiClient;
        private readonly Services.Notification.ToastManager _toastNotification;
        private ICommand _forgotPasswordCommand;
        private ICommand _backCommand;

        public ICommand ForgotPasswordCommand
        {
            get => _forgotPasswordCommand;
            set
            {
                if (Equals(_forgotPasswordCommand, value))
                    return;
                _forgotPasswordCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set from outside by AuthenticationViewModel.SetPage, which shares its command that
        /// returns to the Login page.
        /// </summary>
        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                if (Equals(_backCommand, value))
                    return;
                _backCommand = value;
                OnPropertyChanged();
            }
        }

        public ForgotPasswordViewModel()
        {
            ForgotPasswordCommand = new DummyCommand();
            BackCommand = new DummyCommand();
        }

        public ForgotPasswordViewModel(ApiClient apiClient, Services.Notification.ToastManager toastNotification)
        {
            _apiClient = apiClient;
            _toastNotification = toastNotification;

            ForgotPasswordCommand = new AsyncCommand(ForgotPassword);
        }

        private async Task ForgotPassword()
        {
            ClearAllErrors();

            // With a single field, validation can return as soon as Email is blank.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrWhiteSpace(Email))
            {
                AddError(nameof(Email), Common.Field_FieldRequired);
                return;
            }

            IsLoading = true;

            var result = await _apiClient.PostAsync("api/forgot-password", Email);

            IsLoading = false;

            if (result.IsSuccess)
            {
                _toastNotification.Success(UserAccount.Message_Success_ResetPasswordInstructionsSent, 4, 450);

                // The null-conditional call means nothing happens if no host is wired. When one
                // is, SetPage carries this Email onto the Login page whenever that page's Email is
                // still empty.
                RequestAuthenticationPage?.Invoke(AppPage.Login);
            }
            else
            {
                result.Notify();
            }
        }
    }
}
