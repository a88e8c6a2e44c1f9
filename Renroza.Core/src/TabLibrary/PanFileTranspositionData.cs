using System.Text.Json;

namespace Renroza.Core
{
    /// <summary>
    /// The notes a published file plays, per tablature and per track, so a library card can tell
    /// how well it fits each of the user's handpans without downloading the file.
    /// </summary>
    public class PanFileTranspositionData
    {
        public List<TablatureTranspositionData> Tablatures { get; set; } = new();
    }

    public class TablatureTranspositionData
    {
        public List<TrackTranspositionData> Tracks { get; set; } = new();
    }

    public class TrackTranspositionData
    {
        /// <summary>
        /// Numeric value of each played pitch (MusicStatics.GetNumericValue) to the number of times
        /// it is played.
        /// </summary>
        public Dictionary<int, int> Map { get; set; } = new();
    }

    /// <summary>
    /// The data travels as a JSON string in the tablature DTOs.
    /// </summary>
    public static class TranspositionDataSerializer
    {
        public static string Serialize(PanFileTranspositionData data)
        {
            return JsonSerializer.Serialize(data);
        }

        public static PanFileTranspositionData Deserialize(string data)
        {
            return JsonSerializer.Deserialize<PanFileTranspositionData>(data) ?? new PanFileTranspositionData();
        }
    }
}
