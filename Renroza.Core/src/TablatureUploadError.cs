namespace Renroza.Core;

/// <summary>
/// Validation errors that can occur when creating or updating a tablature.
/// </summary>
public enum TablatureUploadError
{
    /// <summary>
    /// Values are explicit, so new errors can be appended without renumbering; keep existing
    /// numbers stable if they are stored or transmitted.
    /// </summary>
    TitleRequired = 0,
    ArtistRequired = 1,
	ScaleRequired = 2,
	ScaleFilterRequired = 3,
	DifficultyRequired = 4,
    CommentMaxLength = 5,
    ArtistMaxLength = 6,
    TitleMaxLength = 7,
    ScaleMaxLength = 8,
    ScaleFilterMaxLength = 9,
    MaxCategories = 10,
    MetadataRequired = 11,
    FileRequired = 12
}
