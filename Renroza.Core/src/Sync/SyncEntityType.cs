namespace Renroza.Core.Sync;

public enum SyncEntityType
{
    /// <summary>
    /// Implicit values run 0 through 4; reordering changes stored numbers.
    /// </summary>
    Course,
    File,
    Folder,
    Handpan,
    Setlist
}
