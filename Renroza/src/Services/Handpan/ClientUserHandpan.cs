using Renroza.Core.Handpans;
using Renroza.Core.Sync;

namespace Renroza.Services.Handpan;

/// <summary>
/// A handpan of the user's personal list, as stored in the local table UserHandpans, with the
/// flags that tell the sync what still has to be pushed.
/// </summary>
public class ClientUserHandpan : Renroza.Core.Handpans.Handpan
{
    public string UserId { get; set; } = string.Empty;
    public bool UseCustomNumbering { get; set; }

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Never pushed: the server doesn't know this handpan yet.
    /// </summary>
    public bool IsDirty_Creation { get; set; }
    public bool IsDirty_Metadata { get; set; }
    public bool IsDirty_Notes { get; set; }

    /// <summary>
    /// HandpanNotesHasher hash of the tuned notes, used to find duplicates and note changes.
    /// </summary>
    public string NotesHash { get; set; } = string.Empty;

    public void UpdateMetadata(HandpanMetadataDto metadata)
    {
        Name = metadata.Name;
        UseCustomNumbering = metadata.UseCustomNumbering;
        IsFirstNoteCentered = metadata.IsFirstNoteCentered;
        MutantNotesLayoutId = metadata.MutantNotesLayoutId;
        CreatedAtUtc = metadata.CreatedAtUtc;
    }

    public HandpanMetadataDto GetMetadataDto()
    {
        return new HandpanMetadataDto
        {
            Name = Name,
            UseCustomNumbering = UseCustomNumbering,
            IsFirstNoteCentered = IsFirstNoteCentered,
            MutantNotesLayoutId = MutantNotesLayoutId,
            CreatedAtUtc = CreatedAtUtc
        };
    }

    /// <summary>
    /// The local row now matches the server: nothing left to push.
    /// </summary>
    public void Synced()
    {
        IsDirty_Creation = false;
        IsDirty_Metadata = false;
        IsDirty_Notes = false;
    }
}
