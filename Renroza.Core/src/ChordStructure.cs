namespace Renroza.Core;

/// <summary>
/// A chord type and its semitone offsets above the root (the root itself left out).
/// </summary>
public class ChordStructure
{
    public EChordType ChordType { get; }
    public List<int> Intervals { get; }

    public ChordStructure(EChordType chordType, List<int> intervals)
    {
        ChordType = chordType;
        Intervals = intervals;
    }
}
