using System.Collections.Generic;
using Renroza.ViewModels;

namespace Renroza.Services.Audio;

public enum EncodingFormat
{
    Mp3,
    Wav,
}

/// <summary>
/// Renders a tablature's tracks, and optionally its metronome, to an audio file.
/// </summary>
public interface IEncodingService
{
    void Encode(TablatureViewModel tablature, Selection selection, List<TrackViewModel> tracks, bool addMetronome, EncodingFormat format, bool selectionOnly, string filePath);
}
