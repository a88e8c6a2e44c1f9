namespace Renroza.Core;

public static class NotificationExtensions
{
    public static bool IsGlobal(this ENotificationType notificationType)
    {
        // Types listed before GLOBAL_LAST are global; the marker itself is neither global
        // nor user.
        return (int)notificationType < (int)ENotificationType.GLOBAL_LAST;
    }
    
    public static bool IsUser(this ENotificationType notificationType)
    {
        return (int)notificationType > (int)ENotificationType.GLOBAL_LAST;
    }
}
