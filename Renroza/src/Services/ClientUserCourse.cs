/*
 * Adds to a user course its base and remote hashes, remote file time and hash sync state.
 */
using Renroza.Core.Sync;
using Microsoft.EntityFrameworkCore;

namespace Renroza.Services;

public class ClientUserCourse : UserCourse
{
    public string? Sha256_Base { get; set; }
    public string? Sha256_Remote { get; set; }
    public MetadataState Sha256_State { get; set; }
    public DateTime? FileUpdatedAtUtc_Remote { get; set; }
}
