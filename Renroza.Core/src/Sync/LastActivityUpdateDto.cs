/*
 * Pairs an entity id with its latest activity time in UTC.
 */
namespace Renroza.Core.Sync;

public class LastActivityUpdateDto
{
    public string Id { get; set; } = "";
    public DateTime LastActivityUtc { get; set; }
}
