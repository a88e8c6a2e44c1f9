/*
 * Collects an email and password, validates both, and hands them to UserManager.LoginAsync, with
 * IsLoading raised while that call is awaited. The class also offers commands that move to the
 * Register and ForgotPassword pages by invoking the RequestAuthenticationPage callback set by
 * AuthenticationViewModel. LoginAsync does not inspect any outcome of the sign-in itself. The
 * parameterless constructor keeps working navigation commands but makes LoginCommand a
 * DummyCommand.
 */
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class LoginViewModel : AuthenticationPageViewModel
    {
        private readonly UserManager _userManager;
        private string _password;
        private ICommand _loginCommand;
        private ICommand _registerPageCommand;
        private ICommand _forgotPasswordPageCommand;

        public string Password
        {
            get => _password;
            set
            {
                // Ordinal comparison treats a case-only change such as "abc" to "ABC" as a real
                // change, so it still clears the error and notifies.
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;

                _password = value;
                OnPasswordChanged();
                OnPropertyChanged();
            }
        }

        public ICommand LoginCommand
        {
            get => _loginCommand;
            set
            {
                if (Equals(_loginCommand, value))
                    return;
                _loginCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RegisterPageCommand
        {
            get => _registerPageCommand;
            set
            {
                if (Equals(_registerPageCommand, value))
                    return;
                _registerPageCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ForgotPasswordPageCommand
        {
            get => _forgotPasswordPageCommand;
            set
            {
                if (Equals(_forgotPasswordPageCommand, value))
                    return;
                _forgotPasswordPageCommand = value;
                OnPropertyChanged();
            }
        }

        public LoginViewModel()
        {
            LoginCommand = new DummyCommand();
            // The lambdas read RequestAuthenticationPage only when run, so they work even though
            // SetPage attaches the callback after the page is built. If no callback is attached,
            // they do nothing.
            RegisterPageCommand = new RelayCommand(() =>
            {
                RequestAuthenticationPage?.Invoke(AppPage.Register);
            });
            ForgotPasswordPageCommand = new RelayCommand(() =>
            {
                RequestAuthenticationPage?.Invoke(AppPage.ForgotPassword);
            });
        }

        public LoginViewModel(UserManager userManager)
        {
            // Both constructors build the same two navigation commands; only LoginCommand differs.
            _userManager = userManager;

            // The command does not observe its execution, so the button stays enabled and repeat
            // clicks are not blocked here.
            LoginCommand = new AsyncCommand(LoginAsync, observeCanExecute: false);
            RegisterPageCommand = new RelayCommand(() =>
            {
                RequestAuthenticationPage?.Invoke(AppPage.Register);
            });
            ForgotPasswordPageCommand = new RelayCommand(() =>
            {
                RequestAuthenticationPage?.Invoke(AppPage.ForgotPassword);
            });
        }

        /// <summary>
        /// Invoked after the <see cref="Password"/> value has changed. Clears any existing
        /// password related validation errors so the user sees immediate feedback.
        /// </summary>
        private void OnPasswordChanged()
        {
            ClearError(nameof(Password));
        }

        private async Task LoginAsync(object parameter)
        {
            // Both fields are checked before the HasErrors test, so both problems appear together.
            // For example, an empty Email and a "   " Password produce two FieldRequired errors in
            // one attempt.
            ClearAllErrors();

            if (string.IsNullOrEmpty(Email) || string.IsNullOrWhiteSpace(Email))
            {
                AddError(nameof(Email), Common.Field_FieldRequired);
            }

            if (string.IsNullOrEmpty(Password) || string.IsNullOrWhiteSpace(Password))
            {
                AddError(nameof(Password), Common.Field_FieldRequired);
            }

            if (HasErrors)
                return;

            IsLoading = true;

            // Any outcome of the sign-in is handled inside UserManager; nothing is read back here.
            await _userManager.LoginAsync(Email, Password);

            // IsLoading is reset after the await completes.
            IsLoading = false;
        }
    }
}
