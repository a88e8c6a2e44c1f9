namespace Renroza.Core;

public static class NotificationExtensions
{
    public static bool IsGlobal(this ENotificationType notificationType)
    {
        // Types listed before LAST_GLOBAL_ENTRY are global; the marker itself is neither global
        // nor user.
        return (int)notificationType < (int)ENotificationType.LAST_GLOBAL_ENTRY;
    }
    
    public static bool IsUser(this ENotificationType notificationType)
    {
        return (int)notificationType > (int)ENotificationType.LAST_GLOBAL_ENTRY;
    }
}
