/*
 * Holds the ids of commits reported as successful; the list starts empty.
 */
namespace Renroza.Core.Sync
{
    public class CommitResponse
    {
        public List<string> SuccessfulCommitIds { get; set; } = new List<string>();
        public CommitResponse() { }
    }
}
