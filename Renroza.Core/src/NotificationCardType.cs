/*
 * Seven visual kinds of notification card, numbered 0 to 6.
 */
namespace Renroza.Core
{
    public enum NotificationCardType
    {
        Information,
        Success,
        Error,
        Warning,
        Premium,
        NotAllowed,
        Trial
    }
}
