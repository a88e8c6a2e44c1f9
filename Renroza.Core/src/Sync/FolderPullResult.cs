namespace Renroza.Core.Sync;

/// <summary>
/// Server state of one folder; DeleteFolder tells the client to remove it.
/// </summary>
public class FolderPullResult
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime? PinnedAtUtc { get; set; }
    public bool DeleteFolder { get; set; }
}
