namespace Renroza.Core.Sync;

/// <summary>
/// Asks the server for the files and folders changed since LastSyncedUtc (DateTime.MinValue on the
/// first sync). The ids of locally resolved conflicts are sent so the server returns their current
/// state again, whatever their change time.
/// </summary>
public class PullRequest
{
    public DateTime LastSyncedUtc { get; set; }
    public List<string> ResolvedFolderConflicts { get; set; } = new();
    public List<string> ResolvedFileConflicts { get; set; } = new();
}
