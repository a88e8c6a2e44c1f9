/*
 * Reads one track record from the binary pan format, overriding the track and note readers
 * inherited from PanFileReader_V2. ReadTrack reads the track header and the handpan, then four
 * count-prefixed lists in a fixed order; it calls the overridden ReadTablatureNote for each note.
 * The notes go through MigrateTablatureNotes only after the whole list is read.
 */
using System.Collections.Generic;
using Renroza.Core.Services;

namespace Renroza.Core
{
    public class PanFileReader_V3 : PanFileReader_V2
    {
        protected override TrackModel ReadTrack()
        {
            var track = new TrackModel();

            track.Name = reader.ReadString();
            track.Volume = reader.ReadByte();
            // Each field is read straight from the stream, so this sequence must match the written
            // layout byte for byte; reordering any read shifts every later field.
            track.InstrumentRotation = reader.ReadDouble();

            // The handpan is read with the legacy reader and passed through MigrateToNewModel
            // before it is stored on the track.
            track.HandpanModel = ReadHandpan_Legacy().MigrateToNewModel();

            var beatCount = reader.ReadInt32();
            track.Beats = new List<BeatModel>();
            for (var i = 0; i < beatCount; i++)
                track.Beats.Add(ReadBeat());

            var splitSubdivisionCount = reader.ReadInt32();
            track.SplitSubdivisions = new List<SplitSubdivisionModel>();
            for (var i = 0; i < splitSubdivisionCount; i++)
                track.SplitSubdivisions.Add(ReadSplitSubdivision());

            var notesCount = reader.ReadInt32();
            track.Notes = new List<NoteModel>();
            for (var i = 0; i < notesCount; i++)
                track.Notes.Add(ReadTablatureNote());
            // This runs only after every note is in track.Notes, so the migration works on the
            // full list rather than on notes one at a time.
            MigrateTablatureNotes(track);

            var annotationsCount = reader.ReadInt32();
            track.Annotations = new List<AnnotationModel>();
            for (var i = 0; i < annotationsCount; i++)
                track.Annotations.Add(ReadAnnotation());

            return track;
        }

        protected override NoteModel ReadTablatureNote()
        {
            // Object initializer assignments run in the order they are written, which fixes the
            // read order: note byte, index byte, Int16 subdivision, nuance byte, effect byte, then
            // two booleans.
            return new NoteModel()
            {
                Note = ReadTablatureNoteByte_Legacy(),
                NoteIndex = reader.ReadByte(),
                SubdivisionIndex = reader.ReadInt16(),
                NuanceLevel = reader.ReadByte(),
                Effect = reader.ReadByte(),
                IsGraceNote = reader.ReadBoolean(),
                IsFingerRoll = reader.ReadBoolean(),
            };
        }

    }
}
