using Renroza.Services;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class AuthenticationViewModel : MainContentViewModel
    {
        private AuthenticationPageViewModel _currentPage;
        private bool _showBackButton;
        private ICommand _backCommand;

        private readonly IAuthentificationPageFactory _pageFactory;

        public AuthenticationPageViewModel CurrentPage
        {
            get => _currentPage;
            set
            {
                // Reference equality decides the check, so a factory returning the same instance
                // produces no change notification.
                if (Equals(_currentPage, value))
                    return;
                _currentPage = value;
                OnPropertyChanged();
            }
        }

        public bool ShowBackButton
        {
            get => _showBackButton;
            set
            {
                if (_showBackButton == value) return;
                _showBackButton = value;
                OnPropertyChanged();
            }
        }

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

        public AuthenticationViewModel()
            : this(new DummyAuthenticationPageFactory())
        {
        }

        /// <summary>
        /// The back command always returns to Login, whichever page is showing.
        /// </summary>
        public AuthenticationViewModel(IAuthentificationPageFactory factory)
        {
            _pageFactory = factory;

            BackCommand = new RelayCommand(() =>
            {
                SetPage(AppPage.Login);
            });

            // Login is the starting page; calling SetPage here also wires the page's navigation
            // callback.
            SetPage(AppPage.Login);
        }

        public void SetPage(AppPage page)
        {
            // Capture the current email before throwing the old page away so the
            // value typed by the user survives the navigation.
            var currentEmail = CurrentPage != null ? CurrentPage.Email : string.Empty;

            // Unsubscribe from the callback of the previous page, so it no longer
            // holds references to us (avoids a strong-reference leak every time the
            // user switches between Login / Register / ForgotPassword).
            if (CurrentPage != null)
            {
                // This must run before CurrentPage is replaced, or the old page would keep the
                // handler attached.
                CurrentPage.RequestAuthenticationPage -= SetPage;
            }

            CurrentPage = _pageFactory.GetPage(page);

            // Only the forgot-password page gets the shared back command; other pages keep their
            // own navigation commands.
            if (CurrentPage is ForgotPasswordViewModel forgotVm)
            {
                forgotVm.BackCommand = BackCommand;
            }

            // The factory may return null, and then no email is copied and no callback is
            // attached.
            if (CurrentPage != null)
            {
                // Preserve the email entered on the previous page. Only restore the
                // captured value when the new page hasn't already pre-filled one
                // (e.g. ConfirmEmailViewModel pre-fills with the logged-in user's email).
                if (string.IsNullOrEmpty(CurrentPage.Email))
                {
                    CurrentPage.Email = currentEmail;
                }

                CurrentPage.RequestAuthenticationPage += SetPage;
            }
        }
    }
}
