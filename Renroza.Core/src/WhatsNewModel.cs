namespace Renroza.Core;

/// <summary>
/// Redundant with the notification feature. Leaving here is case notification service encounter some issue
/// </summary>
public class WhatsNewModel
{
    /// <summary>
    /// Filled in code by WhatsNewStatics rather than loaded.
    /// </summary>
    public List<ReleaseModel> Releases { get; set; } = new();
}

public class ReleaseModel
{
    public string Version { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public List<ReleaseSection> Sections { get; set; } = new();
    public bool IsLatest { get; set; }
    /// <summary>
    /// True when the application was first published
    /// </summary>
    public bool IsInitialRelease { get; set; }
}

public class ReleaseSection
{
    /// <summary>
    /// Example Library, Handpans
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// The different texts
    /// </summary>
    public List<string> Items { get; set; }
}
