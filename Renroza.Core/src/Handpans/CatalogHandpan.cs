namespace Renroza.Core.Handpans;

/// <summary>
/// Handpan inclued in the official catalog
/// </summary>
public class CatalogHandpan : Handpan
{
    /// <summary>
    /// Scale and note count are stored alongside the notes rather than derived from them.
    /// </summary>
    public string Scale { get; set; }
    public int NotesCount { get; set; }
}
