/*
 * Reads V6 files, overriding only note reading on top of the V5 reader.
 */
namespace Renroza.Core;

/// <summary>
/// Only the note have been changed
/// </summary>
public class PanFileReader_V6 : PanFileReader_V5
{
    /// <summary>
    /// Reads subdivision index, note index, background and the background-only flag. The other note
    /// fields follow in the stream only when that flag is false; otherwise they keep their
    /// defaults, with NuanceLevel staying 2.
    /// </summary>
    protected override NoteModel ReadTablatureNote()
    {
        var note = new NoteModel();
        note.SubdivisionIndex = reader.ReadInt16();
        note.NoteIndex = reader.ReadByte();
        note.Background = reader.ReadByte();
        note.SaveOnlyBackground = reader.ReadBoolean();

        if (!note.SaveOnlyBackground)
        {
            note.Note = ReadTablatureNoteByte_Legacy();
            note.NuanceLevel = reader.ReadByte();
            note.Effect = reader.ReadByte();
            note.IsGraceNote = reader.ReadBoolean();
            note.IsFingerRoll = reader.ReadBoolean();
        }

        return note;
    }
}
