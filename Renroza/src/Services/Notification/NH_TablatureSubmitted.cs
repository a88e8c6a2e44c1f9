using Renroza.Core;

namespace Renroza.Services.Notification;

/// <summary>
/// Library submission toast, meant for whoever reviews the submissions.
/// </summary>
public class NH_TablatureSubmitted : INotificationHandler
{
  private readonly IOpenFileService _openFileService;
  
  public NH_TablatureSubmitted(IOpenFileService openFileService)
  {
    _openFileService = openFileService;
  }

  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    // Zero or several items give the summary text, which would then say "0 new tablatures".
    if (notifications.Count == 1)
    {
      var notification = notifications[0];
      var payload = notification.GetPayload<TablatureSubmittedNotification>(JsonContext.Default.TablatureSubmittedNotification);
      string message = string.Format(Renroza.Core.Localization.Notifications.TablatureUpdate_Message, payload.GetTablatureName(), payload.UserName, payload.UserEmail);
      return new NotificationToast(NotificationCardType.Information, "New tablature submitted", message)
        .WithPrimaryAction("Review", async () => await _openFileService.ReviewTabLibraryFileAsync(payload, notification.Id));
    }
    return new NotificationToast(NotificationCardType.Information, "New tablatures submitted", $"{notifications.Count} new tablatures have been submitted and require your attention.");
  }
}
