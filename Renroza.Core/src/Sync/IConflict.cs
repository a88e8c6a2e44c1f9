namespace Renroza.Core.Sync;

/// <summary>
/// One conflicted field of one synced entity.
/// </summary>
public interface IConflict
{
    SyncEntityType Type { get; }
    ConflictualMetadata Metadata { get; }
    string Id { get; }
}
