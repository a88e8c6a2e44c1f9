namespace Renroza.Core
{
    /// <summary>
    /// A tablature of the online library, with everything the detail views show.
    /// </summary>
    public class PublishedTablatureDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        /// <summary>
        /// Comma separated list of the scales the tablature is written for.
        /// </summary>
        public string Scale { get; set; } = "";
        /// <summary>
        /// The scale family the tablature is filed under (one of the scale filters).
        /// </summary>
        public string ScaleFilter { get; set; } = "";
        public Difficulty Difficulty { get; set; }
        public int Version { get; set; }
        public string Author { get; set; } = "";
        public string AuthorId { get; set; } = "";
        public bool IsOfficialTab { get; set; }
        public int Views { get; set; }
        public int Likes { get; set; }
        /// <summary>
        /// Filled per user by the search and get routes; the update route leaves it unset.
        /// </summary>
        public bool LikedByMe { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsFree { get; set; }
        public bool IsHiddenGem { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// True while the submission waits for an administrator's decision.
        /// </summary>
        public bool IsPendingValidation { get; set; }
        public string? Comment { get; set; }
        public List<string> Tags { get; set; } = new();
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public int Duration { get; set; }
        public int BarsCount { get; set; }
        public int TracksCount { get; set; }
        public int TablaturesCount { get; set; }
        /// <summary>
        /// Serialized transposition data of the file (notes used per track), read by the
        /// transposition previews.
        /// </summary>
        public string? TranspositionData { get; set; }

        public string GetDefaultFileName()
        {
            return Title + " - " + Artist;
        }
    }

    /// <summary>
    /// The fields of a tablature that the lists and cards show.
    /// </summary>
    public class MinimizedTablatureDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string Scale { get; set; } = "";
        public Difficulty Difficulty { get; set; }
        public int Version { get; set; }
        public string Author { get; set; } = "";
        public string AuthorId { get; set; } = "";
        public int Views { get; set; }
        public int Likes { get; set; }
        public bool LikedByMe { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsFree { get; set; }
        public bool IsVisible { get; set; }
        public string? TranspositionData { get; set; }

        public MinimizedTablatureDto()
        {
        }

        public MinimizedTablatureDto(PublishedTablatureDto tablature)
        {
            Id = tablature.Id;
            Title = tablature.Title;
            Artist = tablature.Artist;
            Scale = tablature.Scale;
            Difficulty = tablature.Difficulty;
            Version = tablature.Version;
            Author = tablature.Author;
            AuthorId = tablature.AuthorId;
            Views = tablature.Views;
            Likes = tablature.Likes;
            LikedByMe = tablature.LikedByMe;
            CreatedAt = tablature.CreatedAt;
            IsFree = tablature.IsFree;
            IsVisible = tablature.IsVisible;
            TranspositionData = tablature.TranspositionData;
        }
    }
}
