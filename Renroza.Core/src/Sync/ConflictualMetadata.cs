namespace Renroza.Core.Sync;

/// <summary>
/// The synced field a conflict is about.
/// </summary>
public enum ConflictualMetadata
{
    Name,
    FolderId,
    Sha256
}
