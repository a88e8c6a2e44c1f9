namespace Renroza.Core.Sync;

/// <summary>
/// Server state of one file. SasDownloadUrl reads the content whose hash is Sha256.
/// </summary>
public class FilePullResult
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public string? FolderId { get; set; }
    public string Sha256 { get; set; } = "";
    public string SasDownloadUrl { get; set; } = "";
    public DateTime FileUpdatedAtUtc { get; set; }
    public DateTime LastActivityUtc { get; set; }
    public DateTime? DeletedAtUtc { get; set; }
    public DateTime DeletedAtUpdatedAtUtc { get; set; }
    public string? Scale { get; set; }
    public bool IsBundle { get; set; }
}
