namespace Renroza.Services;

/// <summary>
/// Three values read together, by position (Item1, Item2, Item3), e.g. a file's id, name and
/// folder id.
/// </summary>
public record FileIndexEntry<T1, T2, T3>(T1 Item1, T2 Item2, T3 Item3);
