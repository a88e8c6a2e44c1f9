/*
 * Drives the account page and premium features through the app's own view models and services,
 * against an API server that InitializeAsync starts in this process after bringing the database up
 * to date. Each test builds its own client container with NewClient, signs up a new user and then
 * acts through commands and services, checking both the page state and what the server answers.
 * Dialogs go through one shared AnsweringDialogs whose Answer callback a test can replace.
 * UseOpener rewrites PATH so that opened URLs either land in a file or cannot be opened, and
 * DisposeAsync puts PATH back after every test.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Renroza.ApiServer;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.Handpan;
using Renroza.Services.Notification;
using Renroza.Services.User;
using Renroza.ViewModels;
using AppStrings = Renroza.Localization;

namespace Renroza.Tests;

// Needs the app and stubs/ApiServer referenced. The account page and premium through the
// program's classes, against the stand-in started in this process. Dialogs are answered by the test
// (AnsweringDialogs); URLs go to a fake system opener on PATH, or to none (PATH, IoC and the
// resource cultures are process-wide: these tests must not run beside others).
public class AccountTests : TestBase, IAsyncLifetime
{
    /// <summary>
    /// Read when the test class is constructed, before any UseOpener call, so DisposeAsync can
    /// restore it and UseOpener can keep the rest of the original search path behind its own
    /// folder.
    /// </summary>
    private readonly string _savedPath = Environment.GetEnvironmentVariable("PATH") ?? "";
    /// <summary>
    /// Assigned in InitializeAsync, which xUnit runs before each test; until then it holds null, so
    /// nothing may touch it earlier.
    /// </summary>
    private WebApplication _server = null!;
    /// <summary>
    /// The base address from StartAsync; every client is pointed at it, and the checkout error text
    /// and the billing portal URL are checked against it.
    /// </summary>
    private string _address = "";
    /// <summary>
    /// One instance is handed to every client that NewClient builds, so setting Answer applies to
    /// whichever client shows the dialog.
    /// </summary>
    private readonly AnsweringDialogs _dialogs = new();

    /// <summary>
    /// Updates the database before the server is started, so every test begins with both in place.
    /// </summary>
    public async Task InitializeAsync()
    {
        await new DatabaseUpdater().UpdateAsync();
        (_server, _address) = await Renroza.ApiServer.Program.StartAsync();
    }

    /// <summary>
    /// PATH is restored before the server is disposed, so an exception during server shutdown still
    /// leaves the process's PATH as it was.
    /// </summary>
    public async Task DisposeAsync()
    {
        Environment.SetEnvironmentVariable("PATH", _savedPath);
        await _server.DisposeAsync();
    }

    /// <summary>
    /// An IDialogManager with no UI: ShowAsync records the dialog and returns whatever Answer
    /// decides, which lets a test fill a dialog's fields before accepting it; the remaining members
    /// do nothing, complete at once or answer true.
    /// </summary>
    private class AnsweringDialogs : IDialogManager
    {
        /// <summary>
        /// By default every dialog is accepted unchanged; the account deletion test replaces this
        /// to type the password into the dialog.
        /// </summary>
        public Func<DialogViewModel, bool> Answer { get; set; } = _ => true;
        public List<DialogViewModel> Shown { get; } = new();

        public Task<bool> ShowAsync(DialogViewModel viewModel)
        {
            Shown.Add(viewModel);
            return Task.FromResult(Answer(viewModel));
        }

        /// <summary>
        /// Dialogs shown without waiting are only recorded.
        /// </summary>
        public void Show(DialogViewModel viewModel, bool showOverlay = false) => Shown.Add(viewModel);
        public void Close(DialogViewModel viewModel) { }
        public Task ShowMessageAsync(string title, string message, double width = 500) => Task.CompletedTask;
        /// <summary>
        /// Delete confirmations are always accepted and are not recorded in Shown.
        /// </summary>
        public Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null!) => Task.FromResult(true);
    }

    /// <summary>
    /// Builds a new client provider wired to this server and to the shared dialog answerer, then
    /// adds the premium, authorization, authentication and account page types that the tests
    /// resolve.
    /// </summary>
    private ServiceProvider NewClient()
    {
        var services = OnlineClientServices(_address, _dialogs);
        // AuthorizationService is a singleton within this provider, so every resolution in one
        // client gets the same instance.
        services
            .AddTransient<IPremiumService, PremiumService>()
            .AddSingleton<IAuthorizationService, AuthorizationService>()
            .AddTransient<IAuthentificationPageFactory, AuthenticationPageFactory>()
            .AddTransient<LoginViewModel>()
            .AddTransient<SignUpViewModel>()
            .AddTransient<ForgotPasswordViewModel>()
            .AddTransient<ConfirmEmailViewModel>()
            .AddTransient<UserAccountViewModel>();

        var provider = Client(services.BuildServiceProvider());
        // Resolved only so that the service is created before the test acts; the instance itself
        // is not kept.
        provider.GetRequiredService<INotificationService>();
        return provider;
    }

    /// <summary>
    /// A fake xdg-open first on PATH that notes the URLs it is given; null puts no opener on PATH.
    /// </summary>
    private string? UseOpener(bool present)
    {
        // A new folder for every call, so the scripts and URL logs of earlier calls never mix.
        var dir = Path.Combine(DataFolder, "bin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // PATH first holds only the new empty folder; with present false it stays that way, so no
        // xdg-open can be found at all.
        Environment.SetEnvironmentVariable("PATH", dir);
        if (!present)
            return null;

        var opened = Path.Combine(dir, "opened.txt");
        var opener = Path.Combine(dir, "xdg-open");
        // The script appends its first argument plus a newline to opened.txt; that newline is what
        // the manage-subscription test waits for before reading the URL.
        File.WriteAllText(opener, $"#!/bin/sh\necho \"$1\" >> '{opened}'\n");
        // Owner read, write and execute; without the execute bit the script could not be run as
        // xdg-open.
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // The folder comes first so that its xdg-open is found before any installed one, while the
        // original entries after it remain searchable.
        Environment.SetEnvironmentVariable("PATH", dir + ":" + _savedPath);
        return opened;
    }

    [Fact]
    public async Task Username_Change_Shows_And_Taken_Name_Is_Refused()
    {
        // A second account is signed up first so that its username is already taken when this
        // client's page tries it later.
        var other = NewClient();
        await SignUpAsync(other, "bob@example.com");

        var client = NewClient();
        await SignUpAsync(client, "ana@example.com");
        var page = client.GetRequiredService<UserAccountViewModel>();

        page.Username.EditCommand.Execute(null);
        page.Username.Value = "anabel";
        page.Username.ConfirmEditCommand.Execute(null);
        // The confirm command completes asynchronously, so the values are read only once editing
        // has ended.
        await WaitUntilAsync(() => !page.Username.IsEditing);
        Assert.Equal("anabel", page.Username.Value);
        Assert.Equal("anabel", client.GetRequiredService<UserManager>().User!.Username);

        page.Username.EditCommand.Execute(null);
        page.Username.Value = "bob";
        page.Username.ConfirmEditCommand.Execute(null);
        // A refused name ends loading with an error while the field stays in edit mode, and the
        // user held by UserManager keeps the previous name, so nothing is applied locally.
        await WaitUntilAsync(() => !page.Username.IsLoading && page.Username.HasErrors);
        Assert.True(page.Username.IsEditing);
        Assert.Equal(SignUpValidator.UsernameError_Duplicate("bob"), page.Username.GenericErrorMessage);
        Assert.Equal("anabel", client.GetRequiredService<UserManager>().User!.Username);
    }

    [Fact]
    public async Task Password_Change_Lets_Only_The_New_One_Log_In()
    {
        var client = NewClient();
        await SignUpAsync(client, "carl@example.com", "password1");
        var users = client.GetRequiredService<UserManager>();
        var page = client.GetRequiredService<UserAccountViewModel>();

        // A password change needs the current password in Value, plus matching NewPassword and
        // ConfirmPassword.
        page.Password.EditCommand.Execute(null);
        page.Password.Value = "password1";
        page.Password.NewPassword = "newpassword2";
        page.Password.ConfirmPassword = "newpassword2";
        page.Password.ConfirmEditCommand.Execute(null);
        await WaitUntilAsync(() => !page.Password.IsEditing);

        // After logout, only the new password may log in, which shows the change reached the
        // server and not just the page.
        await users.LogoutAsync();
        Assert.False(await users.LoginAsync("carl@example.com", "password1"));
        Assert.True(await users.LoginAsync("carl@example.com", "newpassword2"));
    }

    [Fact]
    public async Task Language_Switch_Changes_The_Strings()
    {
        var client = NewClient();
        await SignUpAsync(client, "dora@example.com");
        var settings = client.GetRequiredService<ApplicationSettings>();
        var page = client.GetRequiredService<UserAccountViewModel>();
        try
        {
            Assert.Equal("Account", AppStrings.Shared.HomeMenu_Account);
            // Selecting French only stores "fr" in the settings; the strings change once the
            // culture is applied, as the next step does.
            page.LanguageSelector.SelectedLanguage = page.LanguageSelector.Languages.Single(l => l.Name == "fr");
            Assert.Equal("fr", settings.Get(s => s.Language));

            // As at start: the saved language is applied to every resource class.
            CultureManager.Instance.SetCurrentCulture(CultureManager_Core.GetCultureFromName(settings.Get(s => s.Language)));
            Assert.Equal("Compte", AppStrings.Shared.HomeMenu_Account);
            Assert.Equal("Nom d'utilisateur", UserAccount.Username);
        }
        finally
        {
            // Resource cultures are process-wide, so the default is restored even when an
            // assertion fails; otherwise later tests would see French strings.
            CultureManager.Instance.SetCurrentCulture(CultureManager_Core.DefaultCulture);
        }
    }

    [Fact]
    public async Task Pricing_Table_Lists_The_Plans_With_Prices_And_Discounts()
    {
        var client = NewClient();
        await SignUpAsync(client, "eve@example.com");
        var page = client.GetRequiredService<UserAccountViewModel>();

        // The pricing table is checked only after LoadPageAsync has completed.
        await page.LoadPageAsync();

        var table = page.PricingTable;
        Assert.NotNull(table);
        Assert.Equal(499.ToPrice(), table.MonthlyPlan.Price);
        Assert.True(string.IsNullOrEmpty(table.MonthlyPlan.Discount));
        Assert.Equal(3999.ToPrice(), table.AnnualPlan.PriceBeforeDiscount);
        Assert.Equal(3200.ToPrice(), table.AnnualPlan.Price);
        // The annual 3200 is about 80% of 3999 (3199.2), which matches the -20% label; the monthly
        // plan carries no discount text.
        Assert.Equal("-20%", table.AnnualPlan.Discount);
        Assert.Equal("-20%", table.LifetimeAccessPlan.Discount);
        Assert.True(table.HasPromotion);
        // The new user has no paid plan, so no row of the table is marked as current.
        Assert.False(table.HasCurrentPlan());
    }

    [Fact]
    public async Task Trial_And_Checkout_Leave_A_Free_User_Free()
    {
        var client = NewClient();
        await SignUpAsync(client, "fay@example.com");
        var users = client.GetRequiredService<UserManager>();
        var premium = client.GetRequiredService<IPremiumService>();
        var toasts = client.GetRequiredService<ToastManager>();
        // With no opener on PATH, opening the checkout link has to fail and be reported as a
        // toast.
        UseOpener(present: false);

        // The refused trial shows up as a toast message rather than as an exception.
        await premium.StartTrialAsync();
        Assert.Contains(toasts.Toasts, t => t.Message == UserAccount.Trial_Error_Unavailable);

        // The checkout URL goes to the system's opener; none is installed, which is reported.
        await premium.UpgradeToPremiumAsync(PremiumPlan.AnnualSubscription);
        // The expected text is formatted with the bare server address and compared only at its
        // start, since the URL actually opened is the longer checkout address.
        Assert.Contains(toasts.Toasts, t => t.Message?.StartsWith(string.Format(AppStrings.Shared.Error_CannotOpenLink, _address)) == true);

        // Refreshing from the server shows that neither the trial nor the checkout changed the
        // plan or the account's state.
        Assert.True(await users.RefreshUserDataAsync(CancellationToken.None));
        Assert.Equal(PremiumPlan.FreeAccount, users.CurrentPlan);
        Assert.False(users.IsAccountActive);
        Assert.False(client.GetRequiredService<IAuthorizationService>().HasPremium());
    }

    [Fact]
    public async Task A_Plan_Set_By_The_Test_Shows_With_Manage_And_Cancel()
    {
        var client = NewClient();
        await SignUpAsync(client, "gus@example.com");
        var users = client.GetRequiredService<UserManager>();
        var page = client.GetRequiredService<UserAccountViewModel>();
        var opened = UseOpener(present: true)!;

        // The server's test/plan endpoint sets the plan directly; EnsureSuccessStatusCode stops
        // the test at once if it is refused.
        using var http = new HttpClient { BaseAddress = new Uri(_address) };
        (await http.PostAsJsonAsync("test/plan", new TestPlanRequest { Email = "gus@example.com", Plan = PremiumPlan.MonthlySubscription })).EnsureSuccessStatusCode();
        // The client sees the new plan only after this refresh.
        Assert.True(await users.RefreshUserDataAsync(CancellationToken.None));

        Assert.Equal(UserAccount.CurrentPlanName_MonthlySubscription, page.CurrentPlan);
        Assert.True(page.HasPremium);
        Assert.True(page.CanManageSubscription);
        Assert.False(page.SubCancelsAtPeriodEnd);

        // The cast lets the test await the command's own task instead of calling ICommand.Execute
        // without waiting.
        await ((AsyncCommand)page.ManageSubscriptionCommand).ExecuteAsync(null);
        // The script runs as a separate process, so the test polls until its newline-terminated
        // line has been written to the file.
        await WaitUntilAsync(() => File.Exists(opened) && File.ReadAllText(opened).Contains('\n'));
        Assert.StartsWith(_address + "/billing/portal/", File.ReadAllText(opened).Trim());

        // Cancelling only marks the subscription to end at the period's end; the plan itself
        // remains monthly.
        await ((AsyncCommand)page.CancelSubscriptionCommand).ExecuteAsync(null);
        Assert.True(page.SubCancelsAtPeriodEnd);
        Assert.Equal(PremiumPlan.MonthlySubscription, users.CurrentPlan);
    }

    [Fact]
    public async Task Deleting_The_Account_Logs_Out_And_Login_Then_Fails()
    {
        var client = NewClient();
        await SignUpAsync(client, "hal@example.com", "password1");
        var users = client.GetRequiredService<UserManager>();
        var page = client.GetRequiredService<UserAccountViewModel>();
        // Puts the account password into the delete dialog's content before accepting it; any
        // other dialog is accepted unchanged.
        _dialogs.Answer = dialog =>
        {
            if (dialog.Content is DeleteAccountDialogViewModel delete)
                delete.Password = "password1";
            return true;
        };

        await ((AsyncCommand)page.DeleteAccountCommand).ExecuteAsync(null);

        // The account is gone both locally (no logged-in user) and on the server (login refused).
        Assert.False(users.HasLoggedInUser);
        Assert.False(await users.LoginAsync("hal@example.com", "password1"));
    }
}
