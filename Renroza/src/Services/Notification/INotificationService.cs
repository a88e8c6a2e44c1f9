namespace Renroza.Services.Notification;

/// <summary>
/// The service that feeds the notification bus from the online service. It has no members: it is
/// resolved once at start so that it subscribes to the session events.
/// </summary>
public interface INotificationService
{
}
