namespace Renroza.Core.Sync;

/// <summary>
/// Where to upload a file's content, and the session id that commits it afterwards.
/// </summary>
public class UploadPayload
{
    public string UploadUrl { get; set; } = "";
    public Guid UploadSessionId { get; set; }
}
