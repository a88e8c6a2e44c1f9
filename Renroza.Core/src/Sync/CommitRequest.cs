namespace Renroza.Core.Sync
{
    //Unique ids to confirm the commit
    //Only commit uploaded files to prevent tampering
    public class CommitRequest
    {
        /// <summary>
        /// Starts empty rather than null, so an empty commit is a list with no items.
        /// </summary>
        public List<Guid> UploadSessionIds { get; set; } = new List<Guid>();
        public CommitRequest() { }
    }
}
