namespace Renroza.Core.Sync;

/// <summary>
/// A user's folder of tablature files as synced between the client and the server.
/// </summary>
public class UserFolder
{
    public string Id { get; set; } = "";
    public string UserId { get; set; } = "";
    public string? Name { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime LastActivityUtc { get; set; }
    /// <summary>Pinned folders are listed first; null when not pinned.</summary>
    public DateTime? PinnedAtUtc { get; set; }
    /// <summary>Set while the folder is in the trash.</summary>
    public DateTime? DeletedAtUtc { get; set; }
    public DateTime DeletedAtUpdatedAtUtc { get; set; }
    /// <summary>Set once the folder is deleted for good (emptied from the trash).</summary>
    public DateTime? PermanentlyDeletedAtUtc { get; set; }
}
