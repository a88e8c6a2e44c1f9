using System.Net.Http.Json;
using Avalonia.Controls.ApplicationLifetimes;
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

namespace Renroza.Tests;

// Needs the app and stubs/ApiServer referenced. Account access and notifications
// through the program's classes, against the stand-in started in this process on a loopback port.
// Each test has its own data folder (Paths.AppDataFolder and IoC are process-wide).
public class OnlineTests : TestBase, IAsyncLifetime
{
    private WebApplication _server = null!;
    private string _address = "";
    private Accounts _accounts = null!;

    public async Task InitializeAsync()
    {
        await new DatabaseUpdater().UpdateAsync();
        (_server, _address) = await Renroza.ApiServer.Program.StartAsync();
        _accounts = _server.Services.GetRequiredService<Accounts>();
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// The client side as the app registers it (DependencyInjection), pointed at the stand-in.
    /// </summary>
    private ServiceProvider NewClient()
    {
        var services = OnlineClientServices(_address, new DesktopDialogManager(new ClassicDesktopStyleApplicationLifetime()));
        services
            .AddTransient<IPremiumService, PremiumService>()
            .AddTransient<LoginViewModel>()
            .AddTransient<SignUpViewModel>()
            .AddTransient<ForgotPasswordViewModel>()
            .AddTransient<ConfirmEmailViewModel>();

        var provider = Client(services.BuildServiceProvider());
        // As at start: the notification service listens to the session from now on.
        provider.GetRequiredService<INotificationService>();
        return provider;
    }

    private static async Task LoginAsync(ServiceProvider client, string email, string password)
    {
        var login = client.GetRequiredService<LoginViewModel>();
        login.Email = email;
        login.Password = password;
        await ((AsyncCommand)login.LoginCommand).ExecuteAsync(null);
    }

    private static async Task<List<NotificationToast>> WaitForToastsAsync(ToastManager toasts, Func<List<NotificationToast>, bool> done)
    {
        for (int i = 0; i < 100 && !done(toasts.Toasts.ToList()); i++)
            await Task.Delay(100);
        return toasts.Toasts.ToList();
    }

    [Fact]
    public async Task SignUp_Confirm_Login_Refresh_Logout()
    {
        var client = NewClient();
        var users = client.GetRequiredService<UserManager>();

        // Sign up: the account exists, its code is "mailed" (printed), the user is signed in.
        await SignUpAsync(client, "ana@example.com");
        Assert.True(users.HasLoggedInUser);
        Assert.False(users.User!.EmailConfirmed);
        var code = _accounts.GetEmailCode("ana@example.com");
        Assert.NotNull(code);

        // A wrong code is shown on the field; the right one confirms.
        var confirm = client.GetRequiredService<ConfirmEmailViewModel>();
        confirm.VerificationCode = code == "000000" ? "000001" : "000000";
        await confirm.ConfirmEmailAsync(null!);
        Assert.Contains(UserAccount.ConfirmEmail_Error_InvalidCode, confirm.GetErrors(nameof(ConfirmEmailViewModel.VerificationCode)).Cast<string>());
        confirm.VerificationCode = code;
        await confirm.ConfirmEmailAsync(null!);
        Assert.True(users.User!.EmailConfirmed);

        // Log out ends the session on the server; log in opens a new one.
        var oldToken = users.GetAccessToken();
        await users.LogoutAsync();
        Assert.False(users.HasLoggedInUser);
        Assert.Equal(0, _accounts.CountSessions("ana@example.com"));
        using (var http = new HttpClient { BaseAddress = new Uri(_address) })
        {
            http.DefaultRequestHeaders.Authorization = new("Bearer", oldToken);
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await http.GetAsync(ApiRoutes.RefreshData)).StatusCode);
        }

        await LoginAsync(client, "ana@example.com", "password1");
        Assert.True(users.HasLoggedInUser);
        Assert.True(users.User!.EmailConfirmed);

        // An expired access token: the call gets a 401, the token is refreshed once, the call goes
        // through; the next call keeps the new token.
        var token = users.GetAccessToken();
        _accounts.ExpireAccessTokens("ana@example.com");
        Assert.True(await users.RefreshUserDataAsync(CancellationToken.None));
        var refreshed = users.GetAccessToken();
        Assert.NotEqual(token, refreshed);
        Assert.True(await users.RefreshUserDataAsync(CancellationToken.None));
        Assert.Equal(refreshed, users.GetAccessToken());
        Assert.Equal(1, _accounts.CountSessions("ana@example.com"));

        // The session survives a new UserManager (the stores), which refreshes its access token.
        var restarted = NewClient();
        var users2 = restarted.GetRequiredService<UserManager>();
        Assert.False(users2.HasLoggedInUser);
        await users2.InitializeAsync();
        Assert.True(users2.HasLoggedInUser);
        Assert.Equal("ana@example.com", users2.User!.Email);
        Assert.True(await users2.RefreshUserDataAsync(CancellationToken.None));
    }

    [Fact]
    public async Task Login_Errors_And_ForgotPassword()
    {
        var client = NewClient();
        await SignUpAsync(client, "bob@example.com");
        var users = client.GetRequiredService<UserManager>();
        await users.LogoutAsync();
        var toasts = client.GetRequiredService<ToastManager>();

        // Empty email: the field error, nothing sent.
        var login = client.GetRequiredService<LoginViewModel>();
        login.Password = "password1";
        await ((AsyncCommand)login.LoginCommand).ExecuteAsync(null);
        Assert.Contains(Common.Field_FieldRequired, login.GetErrors(nameof(LoginViewModel.Email)).Cast<string>());
        Assert.False(users.HasLoggedInUser);

        // Wrong password: the server's message as an error toast.
        await LoginAsync(client, "bob@example.com", "wrong-password");
        Assert.False(users.HasLoggedInUser);
        Assert.Contains(toasts.Toasts, t => t.Type == NotificationCardType.Error && t.Message == UserAccount.Login_Error_InvalidCredentials);

        // Forgot password: the answer is a success toast, and the page returns to login.
        var forgot = client.GetRequiredService<ForgotPasswordViewModel>();
        AppPage? requested = null;
        forgot.RequestAuthenticationPage = page => requested = page;
        forgot.Email = "bob@example.com";
        await ((AsyncCommand)forgot.ForgotPasswordCommand).ExecuteAsync(null);
        Assert.Contains(toasts.Toasts, t => t.Type == NotificationCardType.Success && t.Message == UserAccount.Message_Success_ResetPasswordInstructionsSent);
        Assert.Equal(AppPage.Login, requested);
    }

    [Fact]
    public async Task Unread_Notifications_Give_Toasts_In_Order_And_Mark_Seen()
    {
        var client = NewClient();
        await SignUpAsync(client, "cleo@example.com");   // the stand-in raises "trial available"
        var users = client.GetRequiredService<UserManager>();
        await users.LogoutAsync();

        using var http = new HttpClient { BaseAddress = new Uri(_address) };
        async Task<NotificationDto> CreateAsync(ENotificationType type, object payload)
        {
            var response = await http.PostAsJsonAsync("test/notifications", new TestNotificationRequest
            {
                Email = "cleo@example.com", Type = type, Payload = System.Text.Json.JsonSerializer.Serialize(payload)
            });
            return (await response.Content.ReadFromJsonAsync<NotificationDto>())!;
        }
        var tab = new { TablatureId = "t1", Title = "Song", Artist = "Band", UserEmail = "x@example.com", UserName = "x" };
        var updated = await CreateAsync(ENotificationType.User_TablatureUpdated, tab);
        var accepted = await CreateAsync(ENotificationType.User_TablatureSubmissionAccepted,
            new SubmissionStatusChangedNotification { TablatureId = "t2", Title = "Song", Artist = "Band", Scale = "D Kurd", Message = "Well done" });
        var deleted = await CreateAsync(ENotificationType.User_TablatureDeleted, tab);
        await CreateAsync(ENotificationType.Global_NewTablaturePublished, new { TablatureId = "t3" });   // no handler

        // After login: one toast per type with a handler, in the order the notifications came.
        await LoginAsync(client, "cleo@example.com", "password1");
        var toasts = client.GetRequiredService<ToastManager>();
        // (Errors and error reports of the background syncs, whose routes another area adds, aside.)
        static bool FromHandler(NotificationToast t) => t.Type != NotificationCardType.Error && t.Title != Notifications.AutomaticReport_Title;
        var shown = (await WaitForToastsAsync(toasts, l => l.Count(FromHandler) >= 4)).Where(FromHandler).ToList();
        Assert.Equal(
            new[] { UserAccount.Trial_TrialAvailable_Title, Notifications.TablatureUpdate_Updated, Notifications.TablatureSubmission_Accepted, Notifications.TablatureUpdate_Deleted },
            shown.Select(t => t.Title ?? ""));
        Assert.Equal(NotificationCardType.Trial, shown[0].Type);

        // Marking one seen, then a list, removes them from unread on the server and closes their toasts.
        var bus = client.GetRequiredService<NotificationBus>();
        await bus.MarkUserNotificationSeenAsync(updated.Id);
        await bus.MarkUserNotificationSeenAsync(new List<Guid> { accepted.Id, deleted.Id });
        var api = client.GetRequiredService<ApiClient>();
        var unread = (await api.GetAsync(ApiRoutes.NotificationsGetAllUnread, JsonContext.Default.ListNotificationDto)).Content!;
        Assert.DoesNotContain(unread, n => n.Id == updated.Id || n.Id == accepted.Id || n.Id == deleted.Id);
        Assert.Contains(unread, n => n.Type == ENotificationType.User_TrialAvailable);
        Assert.DoesNotContain(toasts.Toasts, t => t.Title == Notifications.TablatureUpdate_Updated || t.Title == Notifications.TablatureUpdate_Deleted);

        // A type no handler knows shows nothing and throws nothing.
        int before = toasts.Toasts.Count;
        bus.Publish(new NotificationDto { Id = Guid.NewGuid(), Type = (ENotificationType)4242, CreatedAt = DateTime.UtcNow, Payload = "{}" });
        Assert.Equal(before, toasts.Toasts.Count);
    }
}
