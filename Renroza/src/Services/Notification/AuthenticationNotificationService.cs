using Renroza.Core;

namespace Renroza.Services.Notification;

/// <summary>
/// Bridges login state to the notification bus: each login or user update refetches unread
/// notifications, and logout clears what the UI shows.
/// </summary>
public class AuthenticationNotificationService : INotificationService
{
  private readonly NotificationBus _notificationBus;
  private readonly ApiClient _apiClient;

  public AuthenticationNotificationService(NotificationBus notificationBus, UserManager userManager, ApiClient apiClient)
  {
    _notificationBus = notificationBus;
    _apiClient = apiClient;

    userManager.LoggedIn += OnUserLoggedInOrUpdated;
    userManager.UserUpdated += args => OnUserLoggedInOrUpdated(args.User);
    // Clears only the client-side state; nothing is marked seen on the server.
    userManager.LoggedOut += () =>
    {
      _notificationBus.ClearUI();
      return Task.CompletedTask;
    };
  }

  private Task OnUserLoggedInOrUpdated(UserModel user)
  {
    // Not awaited, so the login handler returns at once and the fetch finishes in the background.
    RefreshNotificationsAsync();
    return Task.CompletedTask;
  }

  private async Task RefreshNotificationsAsync()
  {
    var notifications = await GetAllUnreadAsync();

    _notificationBus.Publish(notifications);
  }

  private async Task<List<NotificationDto>> GetAllUnreadAsync()
  {
    var result = await _apiClient.GetAsync("api/notifications/unread", JsonContext.Default.ListNotificationDto);

    if (result.IsSuccess)
    {
      return result.Content;
    }

    // A failed request publishes an empty list, which raises no events and leaves current state
    // untouched.
    return [];
  }
}
