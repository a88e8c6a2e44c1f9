namespace Renroza.Core.Sync;

/// <summary>
/// The local changes of files and folders. Each changed field goes with the value it was based on,
/// so the server can tell a change made over its current value from one made over an older value
/// (a conflict). A Force field overrides the server value whatever it is (a conflict kept local).
/// </summary>
public class PushRequest
{
    public List<FolderPushDto> Folders { get; set; } = new();
    public List<FilePushDto> Files { get; set; } = new();
}

public class FolderPushDto
{
    public string Id { get; set; } = "";
    public bool IsNew { get; set; }
    public DateTime CreatedAtUtc { get; set; }

    public string? Name { get; set; }
    public string? BaseName { get; set; }
    public bool NameChanged { get; set; }
    public bool ForceName { get; set; }

    public DateTime? PinnedAtUtc { get; set; }
    public bool PinChanged { get; set; }

    public bool IsDeleted { get; set; }
}

public class FilePushDto
{
    public string Id { get; set; } = "";
    public bool IsNew { get; set; }

    public string? Name { get; set; }
    public string? BaseName { get; set; }
    public bool NameChanged { get; set; }
    public bool ForceName { get; set; }

    public string? FolderId { get; set; }
    public string? BaseFolderId { get; set; }
    public bool FolderChanged { get; set; }
    public bool ForceFolder { get; set; }

    public string Sha256 { get; set; } = "";
    public string? BaseSha256 { get; set; }
    public bool ContentChanged { get; set; }
    public bool ForceContent { get; set; }
    public DateTime FileUpdatedAtUtc { get; set; }
    public string? Scale { get; set; }
    public bool IsBundle { get; set; }

    public DateTime LastActivityUtc { get; set; }

    public DateTime? DeletedAtUtc { get; set; }
    public DateTime DeletedAtUpdatedAtUtc { get; set; }
    public bool DeletedChanged { get; set; }

    public bool PermanentlyDeleted { get; set; }
}
