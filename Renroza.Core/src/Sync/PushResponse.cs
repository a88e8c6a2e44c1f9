namespace Renroza.Core.Sync;

/// <summary>
/// The server's answer per pushed folder and file: one result per changed field, with the server
/// values after the push (the values to show when a field was rejected as a conflict).
/// </summary>
public class PushResponse
{
    public List<FolderPushResult> Folders { get; set; } = new();
    public List<FilePushResult> Files { get; set; } = new();
}

public class FolderPushResult
{
    public string Id { get; set; } = "";
    public EMetadataPushResult NameResult { get; set; }
    public string? Name { get; set; }
}

public class FilePushResult
{
    public string Id { get; set; } = "";

    public EMetadataPushResult NameResult { get; set; }
    public EMetadataPushResult FolderResult { get; set; }
    /// <summary>
    /// RequiresUpload comes with UploadPayload; the content counts only once committed.
    /// </summary>
    public EMetadataPushResult ContentResult { get; set; }
    public EMetadataPushResult DeletedResult { get; set; }
    public UploadPayload? UploadPayload { get; set; }

    // Server values
    public string? Name { get; set; }
    public string? FolderId { get; set; }
    public string? Sha256 { get; set; }
    public DateTime FileUpdatedAtUtc { get; set; }
    public DateTime? DeletedAtUtc { get; set; }
    public DateTime DeletedAtUpdatedAtUtc { get; set; }
}
