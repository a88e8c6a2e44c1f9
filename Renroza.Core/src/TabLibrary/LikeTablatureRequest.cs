namespace Renroza.Core.TabLibrary
{
    public class LikeTablatureRequest
    {
        /// <summary>
        /// Identifies the tablature being liked or unliked.
        /// </summary>
        public string TablatureId { get; set; }
        //Good to have an explicit flag instead of toggling in case stuff gets desynchronised
        public bool IsLikedByMe { get; set; }
    }
}
