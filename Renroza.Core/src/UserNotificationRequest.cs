namespace Renroza.Core;

/// <summary>
/// Modal appear when the user click on the 'notification' in the footer navigation bar
/// </summary>
public class UserNotificationRequest
{
    /// <summary>
    /// Zero based
    /// </summary>
    public int PageIndex { get; set; }
    /// <summary>
    /// The number of notifications asked for in a page.
    /// </summary>
    public int PageSize { get; set; }
    public List<ENotificationType> Filters { get; set; }
}

public class UserNotificationReponse
{
    /// <summary>
    /// The client uses TotalCount together with PageSize to count the pages.
    /// </summary>
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
    public List<NotificationDto> Notifications { get; set; }
}
