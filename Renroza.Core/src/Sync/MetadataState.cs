/*
 * Metadata states are Clean, Dirty, or one of four conflict values.
 */
namespace Renroza.Core.Sync;

public enum MetadataState
{
    Clean,
    Dirty,
    Conflict_PendingDecision,
    Conflict_KeepLocal,
    Conflict_KeepRemote,
    Conflict_KeepBoth
}
