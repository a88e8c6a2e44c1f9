/*
 * Design-time sign-up view model whose action commands do nothing, while the login link still asks
 * to switch pages.
 */
namespace Renroza.ViewModels;

// ReSharper disable once InconsistentNaming
public class DesignSignUpViewModel : SignUpViewModel
{
    public DesignSignUpViewModel()
    {
        RegisterCommand = new DummyCommand();
        LoginPageCommand = new RelayCommand(() => RequestAuthenticationPage?.Invoke(AppPage.Login));
        PrivacyCommand = new DummyCommand();
        TermsOfUseCommand = new DummyCommand();
    }
}
