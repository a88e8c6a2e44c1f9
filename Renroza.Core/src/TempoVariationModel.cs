/*
 * A tempo change starting at a bar and beat that goes from Tempo to FinalTempo over Duration.
 */
namespace Renroza.Core;

public class TempoVariationModel
{
    public short BarIndex;
    public byte BeatIndex;
    public float Tempo;
    public float FinalTempo;
    public byte Duration;
    public short Deprecated_AbsoluteBeatIndex = -1;
    
    public TempoVariationModel()
    {
    }

    /// <summary>
    /// The int arguments are cast to short and byte, so out-of-range values are truncated.
    /// Deprecated_AbsoluteBeatIndex keeps its -1 default.
    /// </summary>
    public TempoVariationModel(int barIndex, int beatIndex, float tempo, float finalTempo, int duration)
    {
        BarIndex = (short)barIndex;
        BeatIndex = (byte)beatIndex;
        Tempo = tempo;
        Duration = (byte)duration;
        FinalTempo = finalTempo;
    }
}
