/*
 * Enumerates the four metadata push outcomes, from NoOp to Rejected_Conflict.
 */
namespace Renroza.Core.Sync;

public enum EMetadataPushResult
{
    NoOp,
    Accepted,
    RequiresUpload,
    Rejected_Conflict
}
