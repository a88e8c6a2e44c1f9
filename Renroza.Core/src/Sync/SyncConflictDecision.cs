/*
 * The ways a conflicted synced field can be resolved, or None.
 */
namespace Renroza.Core.Sync;

public enum SyncConflictDecision
{
    None,
    KeepLocal,
    KeepRemote,
    KeepBoth
}
