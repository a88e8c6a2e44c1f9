/*
 * Reads a version 2 .pan body field by field, in the exact order of the file's byte layout, from
 * the reader that Init must set up first. ReadContent reads the tablature strings, then the
 * tracks, bars and tempo variations, each list preceded by an Int32 count. ReadTrack in turn reads
 * the handpan, beats, notes, split subdivisions and annotations. Once read, legacy values are
 * converted: note bytes are remapped, notes are deduplicated and sorted, and tempo changes are
 * given a bar and beat. An override must consume exactly the bytes it replaces, or every later
 * read is misaligned.
 */
using System.IO.Compression;
using System.Text;
using Renroza.Core.Handpans.Legacy;

namespace Renroza.Core
{
    /// <summary>
    /// Reader of version 2 .pan files, and the base of every later reader: each version overrides
    /// the parts whose layout changed. Version 2 holds one tablature, no access token and no
    /// compression; its handpans are in the legacy form, its notes in the legacy numbering, and its
    /// tempo changes are placed by an absolute beat index.
    /// </summary>
    public class PanFileReader_V2
    {
        /// <summary>
        /// Set by Init; every Read method consumes from its current position, so calls must follow
        /// the file order.
        /// </summary>
        protected BinaryReader reader;
        protected GZipStream? gzipStream;

        public virtual void Init(Stream stream, bool isCompressed)
        {
            // leaveOpen keeps the caller's stream open when this reader is disposed; ReadString
            // decodes UTF-8 with BinaryReader's length prefix.
            reader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);
        }

        public virtual bool IsBundle()
        {
            return false;
        }

        /// <summary>
        /// Files before version 4 carry no access token.
        /// </summary>
        public virtual string ReadAccessToken(string arg)
        {
            return PanFile.DefaultAccessToken;
        }

        public virtual IPanFileContent ReadContent()
        {
            var tablature = new TablatureModel();
            tablature.Name = reader.ReadString();
            tablature.Artist = reader.ReadString();
            tablature.Infos = reader.ReadString();

            // A count of zero gives an empty list rather than null.
            var trackCount = reader.ReadInt32();
            tablature.Tracks = new List<TrackModel>();
            for (var i = 0; i < trackCount; i++)
                tablature.Tracks.Add(ReadTrack());

            var barCount = reader.ReadInt32();
            tablature.Bars = new List<BarModel>();
            for (var i = 0; i < barCount; i++)
                tablature.Bars.Add(ReadBar());

            var variationCount = reader.ReadInt32();
            tablature.TempoVariations = new List<TempoVariationModel>();
            for (var i = 0; i < variationCount; i++)
                tablature.TempoVariations.Add(ReadTempoVariation());

            // Tempo changes stored by absolute beat get their bar and beat once the bars are known.
            foreach (var variation in tablature.TempoVariations)
            {
                // A negative index means the variation already has a bar and beat, so it is left
                // alone.
                if (variation.Deprecated_AbsoluteBeatIndex < 0)
                    continue;

                // Walks the bars, taking away each one's beat count. With bars of 4, 3 and 4 beats
                // and an index of 9: 9 ≥ 4 leaves 5 at bar 1, then 5 ≥ 3 leaves 2 at bar 2, and
                // the loop stops at the last bar, giving bar 2, beat 2.
                var remaining = (int)variation.Deprecated_AbsoluteBeatIndex;
                var barIndex = 0;
                // The walk never goes past the last bar, so an index beyond the end keeps its
                // overflow in the last bar's beat; with no bars it stays at bar 0.
                while (barIndex < tablature.Bars.Count - 1 && remaining >= tablature.Bars[barIndex].NumberOfBeats)
                {
                    remaining -= tablature.Bars[barIndex].NumberOfBeats;
                    barIndex++;
                }

                variation.BarIndex = (short)barIndex;
                variation.BeatIndex = (byte)remaining;
                // Marks the variation as converted, so the check above skips it if it is seen
                // again.
                variation.Deprecated_AbsoluteBeatIndex = -1;
            }

            return tablature;
        }

        protected virtual TrackModel ReadTrack()
        {
            var track = new TrackModel();
            track.Name = reader.ReadString();
            track.Volume = reader.ReadByte();
            track.InstrumentRotation = reader.ReadDouble();
            // The handpan is read in its legacy layout and converted to the current model straight
            // away.
            track.HandpanModel = ReadHandpan_Legacy().MigrateToNewModel();

            var beatCount = reader.ReadInt32();
            track.Beats = new List<BeatModel>();
            for (var i = 0; i < beatCount; i++)
                track.Beats.Add(ReadBeat());

            var notesCount = reader.ReadInt32();
            track.Notes = new List<NoteModel>();
            for (var i = 0; i < notesCount; i++)
                track.Notes.Add(ReadTablatureNote());
            // Runs only after every note of the track is read, because it regroups the whole list.
            MigrateTablatureNotes(track);

            // Version 2 stores the split subdivisions after the notes.
            var splitSubdivisionCount = reader.ReadInt32();
            track.SplitSubdivisions = new List<SplitSubdivisionModel>();
            for (var i = 0; i < splitSubdivisionCount; i++)
                track.SplitSubdivisions.Add(ReadSplitSubdivision());

            var annotationsCount = reader.ReadInt32();
            track.Annotations = new List<AnnotationModel>();
            for (var i = 0; i < annotationsCount; i++)
                track.Annotations.Add(ReadAnnotation());

            return track;
        }

        protected virtual NoteModel ReadTablatureNote()
        {
            // Object initializers run in written order, so this order is the byte order in the
            // file.
            return new NoteModel()
            {
                SubdivisionIndex = reader.ReadInt16(),
                NoteIndex = reader.ReadByte(),
                Note = ReadTablatureNoteByte_Legacy(),
                NuanceLevel = reader.ReadByte(),
                Effect = reader.ReadByte(),
                IsGraceNote = reader.ReadBoolean(),
            };
        }

        protected virtual SplitSubdivisionModel ReadSplitSubdivision()
        {
            // Each index is stored as an Int32 and narrowed by the casts; values outside the short
            // or byte range wrap instead of throwing.
            return new SplitSubdivisionModel
            {
                BarIndex = (short)reader.ReadInt32(),
                BeatIndex = (byte)reader.ReadInt32(),
                BeatSubdivisionIndex = (byte)reader.ReadInt32(),
            };
        }

        protected virtual BarModel ReadBar()
        {
            var bar = new BarModel();
            bar.NumberOfBeats = reader.ReadByte();
            bar.IsLineBreak = reader.ReadBoolean();
            // An empty string stands for no section.
            var section = reader.ReadString();
            var subsection = reader.ReadString();
            bar.Section = section.Length == 0 ? null : section;
            bar.Subsection = subsection.Length == 0 ? null : subsection;
            return bar;
        }

        protected virtual TempoVariationModel ReadTempoVariation()
        {
            return new TempoVariationModel
            {
                Tempo = reader.ReadSingle(),
                Deprecated_AbsoluteBeatIndex = reader.ReadInt16(),
                FinalTempo = reader.ReadSingle(),
                Duration = reader.ReadByte()
            };
        }

        protected BeatModel ReadBeat()
        {
            return new BeatModel
            {
                BarIndex = reader.ReadInt16(),
                BeatIndex = reader.ReadByte(),
                NumberOfSubdivision = reader.ReadByte(),
            };
        }

        protected AnnotationModel ReadAnnotation()
        {
            return new AnnotationModel
            {
                ColumnIndex = reader.ReadInt16(),
                Text = reader.ReadString(),
            };
        }

        protected HandpanModel_Legacy ReadHandpan_Legacy()
        {
            var handpan = new HandpanModel_Legacy
            {
                Name = reader.ReadString(),
                Description = reader.ReadString(),
                Scale = reader.ReadString(),
                IsFavorite = reader.ReadBoolean(),
                RingNotesPosition = reader.ReadInt32(),
                NumberOfRingNotes = reader.ReadInt32(),
                NumberOfDingNotes = reader.ReadInt32(),
                NumberOfMutantNotes = reader.ReadInt32(),
                BottomLayoutIndex = reader.ReadInt32(),
            };

            var noteCount = reader.ReadInt32();
            handpan.Notes = new List<HandpanNoteModel_Legacy>();
            for (var i = 0; i < noteCount; i++)
            {
                handpan.Notes.Add(new HandpanNoteModel_Legacy
                {
                    IsRegularNote = reader.ReadBoolean(),
                    IsDingPitch = reader.ReadBoolean(),
                    NoteNumber = reader.ReadString(),
                    NotePitch = reader.ReadString(),
                });
            }

            return handpan;
        }

        /// <summary>
        /// Before version 7 the percussive techniques were numbered right after the regular rows,
        /// in this order; they now have values of their own from 150 up.
        /// </summary>
        private static readonly ENotation[] _legacyTechniques =
        [
            ENotation.GhostNote, ENotation.TakSlap, ENotation.Knock, ENotation.Fist,
            ENotation.PalmMute, ENotation.DingShoulder
        ];

        protected byte ReadTablatureNoteByte_Legacy()
        {
            var value = reader.ReadByte();
            // END_RegularNotation is the 62nd member, value 61, so byte 61 becomes GhostNote (150)
            // and byte 66 becomes DingShoulder (171); any byte below 61 or above 66 passes through
            // unchanged.
            var techniqueIndex = value - (int)ENotation.END_RegularNotation;
            if (techniqueIndex >= 0 && techniqueIndex < _legacyTechniques.Length)
                return (byte)_legacyTechniques[techniqueIndex];
            return value;
        }

        /// <summary>
        /// Older files kept the notes in the order they were written, and a cell written twice
        /// kept both entries. The notes are put in column order and only the last entry of a cell
        /// stays.
        /// </summary>
        protected void MigrateTablatureNotes(TrackModel track)
        {
            // GroupBy keeps each group's items in source order, so Last is the entry written
            // latest. OrderBy and ThenBy are stable, which gives a column-then-row order with one
            // note per cell.
            track.Notes = track.Notes
                .GroupBy(n => (n.SubdivisionIndex, n.NoteIndex))
                .Select(g => g.Last())
                .OrderBy(n => n.SubdivisionIndex)
                .ThenBy(n => n.NoteIndex)
                .ToList();
        }
    }
}
