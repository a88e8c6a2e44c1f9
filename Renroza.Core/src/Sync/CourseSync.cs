namespace Renroza.Core.Sync;

/// <summary>
/// A user's copy of a course, as the server sends it the first time the course is opened.
/// </summary>
public class CourseInitialPullResult
{
    public string CourseId { get; set; } = "";
    public string CourseName { get; set; } = "";
    public string CourseAuthor { get; set; } = "";
    public string Sha256 { get; set; } = "";
    public string SasDownloadUrl { get; set; } = "";
    public DateTime FileUpdatedAtUtc { get; set; }
}

public class CoursePullRequest
{
    public DateTime LastSyncedUtc { get; set; }
    /// <summary>
    /// Courses whose conflict was resolved by keeping the server version: the server sends them
    /// again whatever their change time.
    /// </summary>
    public List<string> ConflictsResolved { get; set; } = new();
}

public class CoursePullResponse
{
    public List<CoursePullResult> Changes { get; set; } = new();
    public DateTime ServerTimeUtc { get; set; }
}

public class CoursePullResult
{
    public string CourseId { get; set; } = "";
    public string Sha256 { get; set; } = "";
    public string SasDownloadUrl { get; set; } = "";
    public DateTime FileUpdatedAtUtc { get; set; }
}

public class CourseDownloadAction
{
    public CoursePullResult Remote { get; set; } = new();
    public EPullDownloadAction Action { get; set; }
}

public class CoursePushRequest
{
    public List<CoursePushDto> LocalChanges { get; set; } = new();
}

public class CoursePushDto
{
    public string CourseId { get; set; } = "";
    public string CurrentSha256 { get; set; } = "";
    public string? BaseSha256 { get; set; }
    public DateTime FileUpdatedAtUtc { get; set; }
    /// <summary>
    /// The local version replaces the server one whatever it is (a conflict kept local).
    /// </summary>
    public bool ForcePush { get; set; }
}

public class CoursePushResponse
{
    public List<CoursePushResult> Results { get; set; } = new();
}

public class CoursePushResult
{
    public string CourseId { get; set; } = "";
    public EMetadataPushResult Result { get; set; }
    public UploadPayload? UploadPayload { get; set; }
    public string? ServerSha256 { get; set; }
    public DateTime ServerFileUpdatedAt { get; set; }

    /// <summary>
    /// Called once the uploaded content is committed: the server now holds the pushed version.
    /// </summary>
    public void Accept()
    {
        Result = EMetadataPushResult.Accepted;
    }
}
