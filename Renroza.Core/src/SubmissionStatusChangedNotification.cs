namespace Renroza.Core;

/// <summary>
/// Send to all admins
/// </summary>
public class SubmissionStatusChangedNotification
{
    /// <summary>
    /// Names the submission whose status changed.
    /// </summary>
    public string TablatureId { get; set; }
    public string Title { get; set; }
    public string Scale { get; set; }
    public string Artist { get; set; }
    public string Message { get; set; }
}
