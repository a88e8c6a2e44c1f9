using System.Reflection;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.ViewModels;

namespace Renroza.Tests;

// Needs the app (InternalsVisibleTo for DependencyInjection) and stubs/ApiServer referenced.
// The start: the container exactly as the app builds it (DependencyInjection.
// AddDesktopServices, addresses from the app's appsettings.json), with the stand-in started on the
// configured ServerAddress (or the one already running there).
public class StartTests : TestBase, IAsyncLifetime
{
    private WebApplication? _server;

    public async Task InitializeAsync()
    {
        await new DatabaseUpdater().UpdateAsync();

        var address = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build()["ServerAddress"]!;
        _server = Renroza.ApiServer.Program.Build(["--urls", address]);
        try
        {
            await _server.StartAsync();
        }
        catch (IOException)
        {
            // A stand-in already listens there.
            await _server.DisposeAsync();
            _server = null;
        }
    }

    public async Task DisposeAsync()
    {
        if (_server != null)
            await _server.DisposeAsync();
    }

    /// <summary>
    /// Every registration of the provider (the descriptors it was built from).
    /// </summary>
    private static ServiceDescriptor[] RegisteredServices(ServiceProvider provider)
    {
        var factory = provider.GetType().GetProperty("CallSiteFactory", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(provider)!;
        return (ServiceDescriptor[])factory.GetType().GetField("_descriptors", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(factory)!;
    }

    [AvaloniaFact]
    public async Task Container_ResolvesMainViewModelAndEveryRegisteredService()
    {
        var provider = Client(DependencyInjection.AddDesktopServices(new ClassicDesktopStyleApplicationLifetime()));

        var main = provider.GetRequiredService<MainViewModel>();
        Assert.Same(main, provider.GetRequiredService<IOpenFileService>());

        // No stored session: the login screen.
        await main.StartAppAsync();
        Assert.IsType<AuthenticationViewModel>(main.Content);
        Assert.False(main.ShowTitleBar);

        // A new account is signed in: Home with My Tabs. The pages need a user to be built.
        var email = $"start-{Guid.NewGuid():N}@example.com";
        var signUp = provider.GetRequiredService<SignUpViewModel>();
        signUp.Email = email;
        signUp.Username = email.Split('@')[0];
        signUp.Password = "password1";
        signUp.ConfirmPassword = "password1";
        await ((AsyncCommand)signUp.RegisterCommand).ExecuteAsync(null);

        var userManager = provider.GetRequiredService<UserManager>();
        Assert.True(userManager.HasLoggedInUser);
        var home = Assert.IsType<HomeViewModel>(main.Content);
        Assert.IsType<MyTabsViewModel>(home.CurrentPage);
        Assert.True(main.HomeItemSelected);

        var descriptors = RegisteredServices(provider);
        Assert.NotEmpty(descriptors);
        foreach (var descriptor in descriptors)
        {
            object? service;
            try
            {
                service = provider.GetService(descriptor.ServiceType);
            }
            catch (Exception e)
            {
                throw new Exception($"{descriptor.ServiceType} does not resolve.", e);
            }
            Assert.True(service != null, $"{descriptor.ServiceType} does not resolve.");
        }

        // The three contents.
        var getContent = provider.GetRequiredService<Func<MainContent, MainContentViewModel>>();
        Assert.IsType<AuthenticationViewModel>(getContent(MainContent.Authentication));
        Assert.IsType<HomeViewModel>(getContent(MainContent.Home));
        Assert.IsType<TablatureEditorViewModel>(getContent(MainContent.TablatureEditor));

        // Signing out closes the session's contents and brings the login screen back.
        await userManager.LogoutAsync();
        Assert.False(userManager.HasLoggedInUser);
        Assert.IsType<AuthenticationViewModel>(main.Content);
        Assert.Empty(main.OpenEditors);
    }
}
