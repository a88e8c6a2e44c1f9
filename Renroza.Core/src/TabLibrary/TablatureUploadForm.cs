/*
 * Request shapes for tablature uploads. The base form carries a tablature's metadata, and
 * MigrationForm adds author, view count, timestamps and an official flag. Both only hold data.
 */
namespace Renroza.Core.TabLibrary
{
    public class TablatureUploadForm
    {
        public string? Id { get; set; }
        public string Title {  get; set; }
        public string Artist { get; set; }
        public string Scale { get; set; }
        public Difficulty Difficulty { get; set; }
        public string ScaleFilter { get; set; }
        public bool IsFree { get; set; }
        public bool IsHiddenGem { get; set; }
        public string? Comment { get; set; }
        public List<string> Tags {  get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Starts as true, so a form counts as a metadata update unless the sender sets it to
        /// false.
        /// </summary>
        public bool UpdateMetadata { get; set; } = true;
    }

    public class MigrationForm : TablatureUploadForm
    {
        public string Author { get; set; }
        public string AuthorId { get; set; }
        public int Views { get; set; }
        public DateTime LastDownloaded { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsOfficial { get; set; }
    }
}
