namespace Renroza.Core;

public class NoteModel
{
    /// <summary>
    /// Needed if SaveOnlyBackground is true
    /// </summary>
    public byte NoteIndex;
    
    public short SubdivisionIndex;
    public bool SaveOnlyBackground;

    /// <summary>
    /// Only if SaveOnlyBackground is false
    /// </summary>
    public byte Note;
    /// <summary>
    /// Only if SaveOnlyBackground is false
    /// </summary>
    public byte Effect;
    /// <summary>
    /// Only if SaveOnlyBackground is false
    /// </summary>
    public bool IsGraceNote;
    /// <summary>
    /// Only if SaveOnlyBackground is false
    /// </summary>
    public bool IsFingerRoll;

    public byte Background;

    /// <summary>
    /// Defaults to 2 when the file carries no nuance, as in background-only notes.
    /// </summary>
    public byte NuanceLevel = 2;

    /// <summary>
    /// Stored from V7 files on; older readers leave these at zero.
    /// </summary>
    public byte DesiredNote_Note;
    public byte DesiredNote_Octave;
}
