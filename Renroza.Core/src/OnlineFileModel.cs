using Renroza.Core.Localization;

namespace Renroza.Core
{
    public class OnlineFileModel
    {
        public bool MigrationDone { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// The name of the file, without author's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name of the person who made the arrangement.
        /// </summary>
        public string Artist { get; set; }

        /// <summary>
        /// Value used to create different files from the same track.
        /// </summary>
        public int VersionNumber { get; set; }

        /// <summary>
        /// This should be the name of the musical scale to which the file is tuned to.
        /// </summary>
        public string Scale { get; set; }

        /// <summary>
        /// Example: Artist "Ana", Name "Song", VersionNumber 2 gives "Ana - Song (ver 2)".
        /// </summary>
        public string FileName => Artist + " - " + VersionedName;

        public string VersionedName
        {
            get
            {
                // Version 0 means the base file and adds no suffix.
                return VersionNumber == 0
                    ? Name
                    : $"{Name} (ver {VersionNumber})";
            }
        }
        public string BlobFileName { get; set; }
        public byte[] FileBytes { get; set; }

        public int NumberOfDownloads { get; set; }
        public int NumberOfDownloadsThisMonth { get; set; }
        public DateTime DateLastDownload { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime TimeLastUpdate { get; set; }
        public int RatingsSum { get; set; }
        public int NumberOfRatings { get; set; }
        /// <summary>
        /// Average rating; returns 0 with no ratings instead of dividing by zero.
        /// </summary>
        public double Rating => NumberOfRatings == 0 ? 0 : ((double)RatingsSum) / NumberOfRatings;

        /// <summary>
        /// Joined with a space, unlike FileName which uses " - ".
        /// </summary>
        public string ArtistAndName => Artist + " " + Name;

        public string? AuthorId { get; set; }

        public OnlineFileModel() 
        {
        }
    }
}
