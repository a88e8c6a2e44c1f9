/*
 * Data for a toast card: title, message, card type and a lifetime that defaults to 8 seconds.
 */
namespace Renroza.Core;

public class NotificationToastDto
{
    public string Title { get; set; }
    public string Message { get; set; }
    public NotificationCardType Type { get; set; }
    public int ExpiresAfterSeconds { get; set; } = 8;
}
