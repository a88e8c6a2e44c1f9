/*
 * Turns a list of notification records into a single toast to show, or null.
 */
using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.Services.Notification
{
    public interface INotificationHandler
    {
        NotificationToast? GetNotification(List<NotificationDto> notifications);
    }
}
