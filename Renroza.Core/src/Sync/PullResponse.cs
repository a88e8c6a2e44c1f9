namespace Renroza.Core.Sync;

/// <summary>
/// Files and folders changed on the server since the requested time, activity times sent by other
/// devices, and the server time to use as the next LastSyncedUtc.
/// </summary>
public class PullResponse
{
    public List<FilePullResult> FileChanges { get; set; } = new();
    public List<FolderPullResult> FolderChanges { get; set; } = new();
    public List<LastActivityUpdateDto> LastActivities { get; set; } = new();
    public DateTime ServerTimeUtc { get; set; }

    public bool IsEmpty()
    {
        return FileChanges.Count == 0 && FolderChanges.Count == 0 && LastActivities.Count == 0;
    }
}
