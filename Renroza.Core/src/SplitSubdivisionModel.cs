/*
 * Locates one subdivision by bar, beat and subdivision index, for a track's split list.
 */
namespace Renroza.Core;

public class SplitSubdivisionModel
{
    public short BarIndex;
    public byte BeatIndex;
    public byte BeatSubdivisionIndex;
}
