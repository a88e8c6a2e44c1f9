using Microsoft.Extensions.DependencyInjection;
using Renroza.ViewModels;
using System;

namespace Renroza.Services;

/// <summary>
/// Gives the view model for an authentication page. The design-time factory below implements it
/// without services.
/// </summary>
public interface IAuthentificationPageFactory
{
    AuthenticationPageViewModel GetPage(AppPage page);
}

public class AuthenticationPageFactory : IAuthentificationPageFactory
{
    readonly IServiceProvider _serviceProvider;

    public AuthenticationPageFactory(IServiceProvider provider)
    {
        _serviceProvider = provider;
    }

    /// <summary>
    /// Maps each authentication page to its view model; each call gives a new page.
    /// </summary>
    public AuthenticationPageViewModel GetPage(AppPage page)
    {
        switch (page)
        {
            case AppPage.Login:
                // GetRequiredService throws when the view model is not registered, rather than
                // returning null.
                return _serviceProvider.GetRequiredService<LoginViewModel>();

            case AppPage.Register:
                return _serviceProvider.GetRequiredService<SignUpViewModel>();

            case AppPage.ForgotPassword:
                return _serviceProvider.GetRequiredService<ForgotPasswordViewModel>();

            case AppPage.ConfirmEmail:
                return _serviceProvider.GetRequiredService<ConfirmEmailViewModel>();

            default:
                // The home pages (TabLibrary, HandpanCollection) are not authentication pages.
                throw new Exception($"Page {page} is not an authentication page.");
        }
    }
}

/// <summary>
/// Design-time pages, built without services.
/// </summary>
public class DummyAuthenticationPageFactory : IAuthentificationPageFactory
{
    public AuthenticationPageViewModel GetPage(AppPage page)
    {
        switch (page)
        {
            case AppPage.Login:
                return new LoginViewModel();

            case AppPage.Register:
                // The design factory builds DesignSignUpViewModel here, not the SignUpViewModel
                // the real factory resolves.
                return new DesignSignUpViewModel();

            case AppPage.ForgotPassword:
                return new ForgotPasswordViewModel();

            case AppPage.ConfirmEmail:
                return new ConfirmEmailViewModel();

            // Same rule as the real factory: any non-authentication page throws.
            default:
                throw new Exception($"Page {page} is not an authentication page.");
        }
    }
}
