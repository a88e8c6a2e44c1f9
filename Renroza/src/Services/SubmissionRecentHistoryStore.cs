/*
 * Collects unseen submission-accepted and submission-rejected notifications from the bus during a
 * session and forwards them to listeners; logging out empties the collection.
 */
using Renroza.Core;
using Renroza.Services.Notification;

namespace Renroza.Services;

public class SubmissionRecentHistoryStore
{
    public Action<List<NotificationDto>>? NewHistoryAvailable { get; set; }

    private List<NotificationDto> _notifications = new();

    public SubmissionRecentHistoryStore(NotificationBus notificationBus, UserManager userManager)
    {
        notificationBus.Subscribe(OnNotificationsEvent, true);
        userManager.LoggedOut += () =>
        {
            _notifications.Clear();
            return Task.CompletedTask;
        };
    }

    public void Subscribe(Action<List<NotificationDto>> callback)
    {
        NewHistoryAvailable += callback;
        // A late subscriber gets everything collected so far, as the store's own list rather than
        // a copy; later events deliver only the new batch.
        if (_notifications.Count > 0) callback(_notifications);
    }

    private void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
    {
        if (args.Unseen)
        {
            if (args.Type == ENotificationType.User_TablatureSubmissionAccepted || 
                args.Type == ENotificationType.User_TablatureSubmissionRejected)
            {
                _notifications.AddRange(args.Notifications);
                // Listeners receive only this event's notifications, while the store keeps them
                // all.
                NewHistoryAvailable?.Invoke(args.Notifications);
            }    
        }
    }
}
