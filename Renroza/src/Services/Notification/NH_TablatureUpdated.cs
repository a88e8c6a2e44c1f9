using Renroza.Core;

namespace Renroza.Services.Notification;

/// <summary>
/// Library update or delete toast. The notifications are not attached and are not marked seen.
/// </summary>
internal class NH_TablatureUpdated : INotificationHandler
{
  public NotificationToast? GetNotification(List<NotificationDto> notifications)
  {
    if (notifications.Count > 1)
    {
      return new NotificationToast(NotificationCardType.Information, "New tablature updates", $"{notifications.Count} tablatures from the library have been updated or deleted.");
    }

    // An empty list throws here, since only counts above one are handled first.
    var notification = notifications[0];
    var payload = notification.GetPayload<TablatureUpdatedNotification>(JsonContext.Default.TablatureUpdatedNotification);
    string message = string.Format(Renroza.Core.Localization.Notifications.TablatureUpdate_Message, payload.GetTablatureName(), payload.UserName, payload.UserEmail);

    if (notification.Type == ENotificationType.User_TablatureDeleted)
    {
      return new NotificationToast(NotificationCardType.Information, Renroza.Core.Localization.Notifications.TablatureUpdate_Deleted, message);
    }

    if (notification.Type == ENotificationType.User_TablatureUpdated)
    {
      return new NotificationToast(NotificationCardType.Information, Renroza.Core.Localization.Notifications.TablatureUpdate_Updated, message);
    }

    // Other types show no toast.
    return null;
  }
}
