namespace Renroza.Services.Notification
{
    /// <summary>
    /// Provides an associated toast notification
    /// </summary>
    public interface IToastNotificationProvider
    {
        /// <summary>
        /// Each provider produces the toast tied to its own notification type.
        /// </summary>
        NotificationToast? GetNotification();
    }
}
