using Renroza.Core.Sync;

namespace Renroza.Services;

/// <summary>
/// Shows the conflict dialog for the current user's conflicts and applies each decision.
/// </summary>
public interface ISyncConflictResolver
{
    Task ResolveConflictsAsync();
    Task<bool> ResolveConflictAsync(IConflict conflict, SyncConflictDecision decision);
}
