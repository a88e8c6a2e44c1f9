using Renroza.Core.Handpans;

namespace Renroza.Core.Sync;

/// <summary>
/// The descriptive fields of a personal handpan, sent apart from its notes.
/// </summary>
public class HandpanMetadataDto
{
    public string Name { get; set; } = "";
    public int MutantNotesLayoutId { get; set; }
    public bool IsFirstNoteCentered { get; set; }
    public bool UseCustomNumbering { get; set; }
    public DateTime CreatedAtUtc { get; set; }
}

public class HandpanPullRequest
{
    public DateTime LastSyncedUtc { get; set; }
}

public class HandpanPullResponse
{
    public List<HandpanPullResult> Changes { get; set; } = new();
    public DateTime ServerTimeUtc { get; set; }
}

/// <summary>
/// Server state of a personal handpan. A deleted one comes without metadata and notes.
/// </summary>
public class HandpanPullResult
{
    public Guid Id { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
    public bool IsDeleted { get; set; }
    public HandpanMetadataDto? Metadata { get; set; }
    public List<HandpanNote>? Notes { get; set; }
}

public class HandpanPushRequest
{
    public List<HandpanPushDto> LocalChanges { get; set; } = new();
}

/// <summary>
/// A local change: notes and metadata are sent only when they changed (or on creation).
/// </summary>
public class HandpanPushDto
{
    public Guid Id { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
    public bool IsDeleted { get; set; }
    public HandpanMetadataDto? Metadata { get; set; }
    public List<HandpanNote>? Notes { get; set; }
}

public class HandpanPushResponse
{
    public List<HandpanPushResult> Results { get; set; } = new();
}

/// <summary>
/// Accepted, or the server value that won (a newer change from another device).
/// </summary>
public class HandpanPushResult
{
    public Guid Id { get; set; }
    public bool Accepted { get; set; }
    public HandpanPullResult? ServerValue { get; set; }
}
