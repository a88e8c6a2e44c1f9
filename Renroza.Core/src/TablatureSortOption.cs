namespace Renroza.Core;

/// <summary>
/// Sort order for tablature lists.
/// </summary>
public enum TablatureSortOption
{
    /// <summary>
    /// Members number implicitly from 0, so inserting one shifts every later value.
    /// </summary>
    TitleAZ,
    TitleZA,
    Newest,
    Oldest,
    MostPopular,
    LeastPopular,
}
