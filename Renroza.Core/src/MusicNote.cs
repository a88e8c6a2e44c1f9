namespace Renroza.Core;

/// <summary>
/// A note name in a given octave, e.g. A4.
/// </summary>
public class MusicNote
{
    public ENote Note { get; set; }
    public int Octave { get; set; }

    public MusicNote(ENote note, int octave)
    {
        Note = note;
        Octave = octave;
    }

    /// <summary>
    /// The note at a MIDI-style note number (60 is C4), spelled with sharps or flats.
    /// </summary>
    public MusicNote(int noteNumber, bool useSharp)
    {
        var note = noteNumber.ToMusicNote(useSharp);
        Note = note.Note;
        Octave = note.Octave;
    }

    public bool Equals(MusicNote? other)
    {
        return other != null && Note == other.Note && Octave == other.Octave;
    }
}
