namespace Renroza.Core.Sync;

/// <summary>
/// A remote file the pull downloads, and how.
/// </summary>
public class FileDownloadAction
{
    public FilePullResult Remote { get; set; } = new();
    public EPullDownloadAction Action { get; set; }
}
