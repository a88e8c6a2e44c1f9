namespace Renroza.Localization;

/// <summary>
/// Alerts with their own text, shown in place of the generic failure toasts
/// (NotificationHelpers.Notify and ExceptionExtensions.NotifyAndReport take one).
/// </summary>
public static class CustomAlerts
{
    public enum EAlertType
    {
        OpenCourseFailed
    }

    public static string GetTitle(EAlertType type) => type switch
    {
        EAlertType.OpenCourseFailed => Renroza.Core.Localization.Notifications.OpenCourseFailed_Title,
        _ => Renroza.Core.Localization.Notifications.ServerError_Generic_Title
    };

    public static string GetMessage(EAlertType type) => type switch
    {
        EAlertType.OpenCourseFailed => Renroza.Core.Localization.Notifications.OpenCourseFailed_Message,
        _ => Renroza.Core.Localization.Notifications.ServerError_Generic_Message
    };
}
