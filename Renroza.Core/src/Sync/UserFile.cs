namespace Renroza.Core.Sync;

/// <summary>
/// A user's tablature file as synced between the client and the server: its metadata, the hash
/// of its content, and the times that decide which side's change wins.
/// </summary>
public class UserFile
{
    public string Id { get; set; } = "";
    public string UserId { get; set; } = "";
    public string? Name { get; set; }
    /// <summary>Null when the file sits in no folder.</summary>
    public string? FolderId { get; set; }
    public string? Sha256 { get; set; }
    public string? Scale { get; set; } = "";
    public bool IsBundle { get; set; }
    /// <summary>When the file was first created; a new record takes the current time.</summary>
    public DateTimeOffset CreationUtc { get; set; } = DateTimeOffset.UtcNow;
    public DateTime LastActivityUtc { get; set; }
    public DateTime FileUpdatedAtUtc { get; set; }
    /// <summary>Set while the file is in the trash.</summary>
    public DateTime? DeletedAtUtc { get; set; }
    public DateTime DeletedAtUpdatedAtUtc { get; set; }
    /// <summary>Set once the file is deleted for good (emptied from the trash).</summary>
    public DateTime? PermanentlyDeletedAtUtc { get; set; }
}
