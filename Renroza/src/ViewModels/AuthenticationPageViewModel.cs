using System;

namespace Renroza.ViewModels
{
    /// <summary>
    /// Base view-model for authentication pages (login / register / forgot password).
    /// Provides the <see cref="Email"/> property and the navigation hooks used
    /// by <see cref="AuthenticationViewModel"/> and its child page view-models.
    /// </summary>
    public abstract class AuthenticationPageViewModel : ErrorBaseViewModel
    {
        /// <summary>
        /// Carried across page switches by AuthenticationViewModel.SetPage, which copies it into
        /// the next page when that page starts empty.
        /// </summary>
        private string _email;
        private System.Action<AppPage> _requestAuthenticationPage;
        private bool _isLoading;

        /// <summary>
        /// Gets or sets the email address entered by the user.
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                // Ordinal comparison means a change in letter case still counts as a new value and
                // clears the email error.
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                // The error is cleared before the change notification, so a bound view refreshes
                // with the error already gone.
                _email = value;
                OnEmailChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the callback used to request navigation to another authentication page.
        /// Typically wired up to <see cref="AuthenticationViewModel.SetPage(AppPage)"/>.
        /// </summary>
        public System.Action<AppPage> RequestAuthenticationPage
        {
            get => _requestAuthenticationPage;
            set
            {
                // Equals on delegates compares target and method, so assigning the same handler
                // again raises no notification.
                if (Equals(_requestAuthenticationPage, value)) return;
                _requestAuthenticationPage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the authentication is currently in progress.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Set to true around network calls by the derived pages; it is reset only on the
                // normal path after the await returns.
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Invoked after the <see cref="Email"/> value has changed. Clears any existing
        /// email related validation errors.
        /// </summary>
        private void OnEmailChanged()
        {
            ClearError(nameof(Email));
        }
    }
}
