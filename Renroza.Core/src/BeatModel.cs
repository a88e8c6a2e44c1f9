/*
 * Locates one beat by bar and beat index and stores its subdivision count.
 */
namespace Renroza.Core;

public class BeatModel
{
    public short BarIndex { get; set; }
    public byte BeatIndex { get; set; }
    public byte NumberOfSubdivision { get; set; }
}
