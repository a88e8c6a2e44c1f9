/*
 * Reads V7 pan files. Init wraps the source in an optional gzip decompressor and a UTF-8
 * BinaryReader, and the overrides then read tracks, handpans, notes and bundles field by field.
 * Each list is stored as an Int32 count followed by its items. Every method must read fields in
 * exactly the order they were written, because the stream carries no field tags, so one misplaced
 * read shifts everything after it.
 */
using System.IO.Compression;
using System.Text;
using Renroza.Core.Handpans;

namespace Renroza.Core;

public class PanFileReader_V7 : PanFileReader_V6
{
    /// <summary>
    /// Must run before any Read method, since they all read through the reader set here.
    /// </summary>
    public override void Init(Stream stream, bool isCompressed)
    {
        if (isCompressed)
        {
            // leaveOpen true keeps the caller's stream open when the gzip stream is disposed.
            gzipStream = new GZipStream(stream, CompressionMode.Decompress, true);
            reader = new BinaryReader(gzipStream, Encoding.UTF8);
        }
        else
        {
            reader = new BinaryReader(stream, Encoding.UTF8);
        }
    }
    
    /// <summary>
    /// Layout: name, volume, rotation and handpan, then four counted lists of beats, split
    /// subdivisions, notes and annotations.
    /// </summary>
    protected override TrackModel ReadTrack()
    {
        var track = new TrackModel();
        track.Name = reader.ReadString();
        track.Volume = reader.ReadByte();
        track.InstrumentRotation = reader.ReadDouble();
        track.HandpanModel = ReadHandpan();

        // A zero or negative count skips the loop and leaves an empty list rather than null.
        int numberOfBeats = reader.ReadInt32();
        track.Beats = new List<BeatModel>();
        for (int i = 0; i < numberOfBeats; i++)
        {
            track.Beats.Add(ReadBeat());
        }

        int numberOfSplitSubdivisions = reader.ReadInt32();
        track.SplitSubdivisions = new List<SplitSubdivisionModel>();

        for (int i = 0; i < numberOfSplitSubdivisions; i++)
        {
            track.SplitSubdivisions.Add(ReadSplitSubdivision());
        }

        // Notes go through the virtual ReadTablatureNote, so a subclass's note layout applies here
        // too.
        int numberOfNotes = reader.ReadInt32();
        track.Notes = new List<NoteModel>();
        for (int i = 0; i < numberOfNotes; i++)
        {
            track.Notes.Add(ReadTablatureNote());
        }

        int numberOfAnnotation = reader.ReadInt32();
        track.Annotations = new List<AnnotationModel>();
        for (int i = 0; i < numberOfAnnotation; i++)
        {
            track.Annotations.Add(ReadAnnotation());
        }

        return track;
    }

    /// <summary>
    /// Unlike V6, the desired note and octave bytes are stored for every note before the
    /// background-only branch, and the note byte is read directly.
    /// </summary>
    protected override NoteModel ReadTablatureNote()
    {
        var note = new NoteModel();
        note.SubdivisionIndex = reader.ReadInt16();
        note.NoteIndex = reader.ReadByte();
        note.Background = reader.ReadByte();
        note.SaveOnlyBackground = reader.ReadBoolean();
        note.DesiredNote_Note = reader.ReadByte();
        note.DesiredNote_Octave = reader.ReadByte();
        if (!note.SaveOnlyBackground)
        {
            note.Note = reader.ReadByte();
            note.NuanceLevel = reader.ReadByte();
            note.Effect = reader.ReadByte();
            note.IsGraceNote = reader.ReadBoolean();
            note.IsFingerRoll = reader.ReadBoolean();
        }

        return note;
    }

    /// <summary>
    /// Handpan header fields come first, then a counted list of notes.
    /// </summary>
    protected virtual TrackHandpan ReadHandpan()
    {
        var handpan = new TrackHandpan();
        handpan.Name = reader.ReadString();
        handpan.IsFirstNoteCentered = reader.ReadBoolean();
        handpan.UseCustomNumbering = reader.ReadBoolean();
        handpan.MutantNotesLayoutId = reader.ReadByte();
        
        int numberOfNotes = reader.ReadInt32();

        handpan.Notes = new List<HandpanNote>();
        for (int i = 0; i < numberOfNotes; i++)
        {
            handpan.Notes.Add(ReadHandpanNote());
        }

        return handpan;
    }

    /// <summary>
    /// Object initializer assignments run in written order, which here matches stream order. Part
    /// and note name are single bytes cast to their enums without range checks, so an unknown value
    /// is kept as a raw number.
    /// </summary>
    protected virtual HandpanNote ReadHandpanNote()
    {
        return new HandpanNote
        {
            HandpanPart = (EHandpanPart)reader.ReadByte(),
            NoteName = (ENote)reader.ReadByte(),
            Octave = reader.ReadInt32(),
            IsDingPitch = reader.ReadBoolean(),
            X = reader.ReadDouble(),
            Y = reader.ReadDouble(),
            Width = reader.ReadDouble(),
            Height = reader.ReadDouble(),
            Rotation = reader.ReadDouble(),
            CustomNotation = reader.ReadString()
        };
    }

    /// <summary>
    /// Bundle name and author come before the counted item list, and each item is read through
    /// ReadBundleItem.
    /// </summary>
    protected override BundleModel ReadBundle()
    {
        var bundle = new BundleModel();
        bundle.Name = reader.ReadString();
        bundle.Author = reader.ReadString();
        bundle.Items = new();

        int numberOfItems = reader.ReadInt32();
        for (int i = 0; i < numberOfItems; i++)
        {
            bundle.Items.Add(ReadBundleItem());
        }

        return bundle;
    }

    /// <summary>
    /// Each file item holds only a link and a tablature. Name stays empty, and Id is a new GUID, so
    /// ids change on every read.
    /// </summary>
    protected override BundleFileModel ReadBundleFileItem()
    {
        var link = reader.ReadString();
        var tablature = ReadTablature();
        return new BundleFileModel("", tablature, link, Guid.NewGuid().ToString());
    }
}
