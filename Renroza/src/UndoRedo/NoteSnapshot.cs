/*
 * Holds a copy of one tablature note's position and playing attributes so commands can put them
 * back later. The parameterless constructor serves JSON deserialization and callers that fill the
 * object through Snapshot.
 */
using System.Text.Json.Serialization;
using Renroza.Core;


namespace Renroza.UndoRedo
{
    public class NoteSnapshot
    {
        [JsonInclude]
        public int NoteIndex;

        [JsonInclude]
        public int SubdivisionIndex;

        [JsonInclude]
        public ENotation Note;

        [JsonInclude]
        public bool IsGraceNote;

        [JsonInclude]
        public NoteEffect Effect;

        /// <summary>
        /// Stores the note's Velocity under this name.
        /// </summary>
        [JsonInclude]
        public int NuanceLevel;

        [JsonInclude]
        public bool IsFingerRoll;

        [JsonInclude]
        public RenrozaColor Background;

        [JsonInclude] 
        public MusicNote DesiredNote;

        [JsonConstructor]
        public NoteSnapshot()
        { }

        public NoteSnapshot(TablatureNote note)
        {
            Snapshot(note);
        }

        /// <summary>
        /// Overwrites every field, so one instance can be reused as scratch space between notes.
        /// </summary>
        public void Snapshot(TablatureNote note)
        {
            NoteIndex = note.NoteIndex;
            SubdivisionIndex = note.SubdivisionIndex;
            Note = note.Note;
            Effect = note.Effect;
            NuanceLevel = note.Velocity;
            IsGraceNote = note.IsGraceNote;
            IsFingerRoll = note.IsFingerRoll;
            Background = note.Background;
            DesiredNote = note.DesiredNote;
        }
    }


}
