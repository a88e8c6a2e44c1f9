namespace Renroza.ViewModels;

/// <summary>
/// The pages a navigation request can name: the authentication pages, and the home pages that
/// other screens jump to.
/// </summary>
public enum AppPage
{
    Login,
    Register,
    ForgotPassword,
    ConfirmEmail,
    TabLibrary,
    HandpanCollection
}
