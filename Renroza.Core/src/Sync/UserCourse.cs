namespace Renroza.Core.Sync;

/// <summary>
/// A user's own copy of a course file as synced between the client and the server.
/// </summary>
public class UserCourse
{
    public string UserId { get; set; } = "";
    public string CourseId { get; set; } = "";
    public string CourseName { get; set; } = "";
    public string CourseAuthor { get; set; } = "";
    public string? Sha256 { get; set; }
    public DateTime FileUpdatedAtUtc { get; set; }
}
