/*
 * Tests that .pan files survive a write and read through PanFileWriter and PanFileReader. Track
 * and Tablature build a two-track tablature that fills every list, and written models are compared
 * with read ones as JSON. Header writes the file prefix by hand, so a test can give the reader a
 * compressed body, an unknown version or a version-3 legacy body. Failures are checked through the
 * result's IsSuccess, Error and Exception rather than by catching exceptions.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Renroza;
using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.Tests;

public class PanFileTests
{
    /// <summary>
    /// IncludeFields puts public fields in the JSON too, so a field lost by the writer or reader
    /// shows as a string difference; the runtime type is passed so the members of derived types are
    /// written as well.
    /// </summary>
    static string Json(object o) => JsonSerializer.Serialize(o, o.GetType(), new JsonSerializerOptions { IncludeFields = true });

    static TrackModel Track(string name, ENote ding)
    {
        // The handpan settings are set away from their defaults, so equal JSON shows they were
        // written and not just defaulted on read.
        var handpan = new TrackHandpan { Name = name + " handpan", IsFirstNoteCentered = true, UseCustomNumbering = true, MutantNotesLayoutId = 2 };
        handpan.Notes.Add(new HandpanNote(EHandpanPart.DingDome, 60, 60, 145, 150) { NoteName = ding, Octave = 3, IsDingPitch = true, CustomNotation = "D" });
        handpan.Notes.Add(new HandpanNote(EHandpanPart.Tonefield1, 40, 40, 100, 200, 12.5) { NoteName = ENote.A, Octave = 3, CustomNotation = "1" });
        // Each list holds values away from the defaults, and the third note sets
        // SaveOnlyBackground with only a background colour.
        return new TrackModel
        {
            Name = name,
            Volume = 200,
            InstrumentRotation = 45,
            HandpanModel = handpan,
            Beats = [new BeatModel { BarIndex = 0, BeatIndex = 0, NumberOfSubdivision = 2 }, new BeatModel { BarIndex = 0, BeatIndex = 1, NumberOfSubdivision = 4 }],
            SplitSubdivisions = [new SplitSubdivisionModel { BarIndex = 0, BeatIndex = 1, BeatSubdivisionIndex = 2 }],
            Notes =
            [
                new NoteModel { SubdivisionIndex = 0, NoteIndex = 0, Note = (byte)ENotation.Ding, Effect = (byte)NoteEffect.Muted, NuanceLevel = 4, IsGraceNote = true },
                new NoteModel { SubdivisionIndex = 3, NoteIndex = 1, Note = (byte)ENotation.Tonefield1, Effect = (byte)NoteEffect.OctaveHarmonic, IsFingerRoll = true, DesiredNote_Note = (byte)ENote.A, DesiredNote_Octave = 3 },
                new NoteModel { SubdivisionIndex = 4, NoteIndex = 0, SaveOnlyBackground = true, Background = (byte)RenrozaColor.LightBlue },
            ],
            Annotations = [new AnnotationModel { ColumnIndex = 2, Text = "slowly" }],
        };
    }

    /// <summary>
    /// The two tracks have different dings, the bars differ in section, subsection and flags, and
    /// the second tempo variation goes from 90 to 120.
    /// </summary>
    static TablatureModel Tablature(string name) => new()
    {
        Name = name,
        Artist = "Someone",
        Infos = "Two tracks",
        Tracks = [Track("Right", ENote.D), Track("Left", ENote.Csharp)],
        Bars = [new BarModel { NumberOfBeats = 2, Section = "Intro", IsCompleted = true }, new BarModel { NumberOfBeats = 4, IsLineBreak = true, Subsection = "A" }],
        TempoVariations = [new TempoVariationModel(0, 0, 90, 90, 0), new TempoVariationModel(1, 2, 90, 120, 4)],
    };

    [Fact]
    public void TablatureWrittenThenReadIsEqual()
    {
        // A token other than the default, so the read-back check shows it was stored.
        var original = new PanFile { Content = Tablature("Song"), AccessToken = "course-token" };

        var bytes = PanFileWriter.WriteBytes(original);
        // Value is used only once IsSuccess is checked.
        Assert.True(bytes.IsSuccess);
        var read = PanFileReader.ReadFromBytes(bytes.Value);

        Assert.True(read.IsSuccess, read.Error);
        Assert.Equal("course-token", read.Value.AccessToken);
        Assert.IsType<TablatureModel>(read.Value.Content);
        Assert.Equal(Json(original.Content), Json(read.Value.Content));
    }

    [Fact]
    public async Task BundleWrittenToFileThenReadIsEqual()
    {
        // The bundle nests a file under a section and another under a subsection inside a section;
        // the second file has an empty address.
        var intro = new BundleSectionModel { Name = "Basics", ItemType = BundleItemType.Section, Items = [new BundleFileModel("Lesson 1", Tablature("L1"), "https://example.org/1", "id-1")] };
        var more = new BundleSectionModel
        {
            Name = "More",
            ItemType = BundleItemType.Section,
            Items = [new BundleSectionModel { Name = "Sub", ItemType = BundleItemType.Subsection, Items = [new BundleFileModel("Lesson 2", Tablature("L2"), "", "id-2")] }],
        };
        var bundle = new BundleModel { Name = "Course", Author = "Teacher", Items = [intro, more] };
        // A new Guid per run keeps test files apart; the file is deleted before the asserts, so a
        // failing assert leaves nothing behind.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pan");

        var written = await PanFileWriter.WriteToFileAsync(path, new PanFile { Content = bundle });
        var read = PanFileReader.ReadFromPath(path);
        File.Delete(path);

        Assert.True(written.IsSuccess);
        Assert.True(read.IsSuccess, read.Error);
        Assert.True(read.Value.IsBundle());
        // No token was given, so the read file carries PanFile.DefaultAccessToken.
        Assert.Equal(PanFile.DefaultAccessToken, read.Value.AccessToken);
        Assert.Equal(Json(bundle), Json(read.Value.Content));
        // Both lessons hold tracks with the same two handpans, yet the expected string names each
        // only once.
        Assert.Equal("Right handpan,Left handpan", read.Value.GetScales());
    }

    /// <summary>
    /// Writes the chars P, A, N as UTF-8 bytes, then the length-prefixed string "2.0.0", the
    /// version as a 4-byte int and the compressed flag as one byte.
    /// </summary>
    static byte[] Header(int version, bool compressed)
    {
        var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true);
        writer.Write(new[] { 'P', 'A', 'N' });
        writer.Write("2.0.0");
        writer.Write(version);
        writer.Write(compressed);
        // The using disposes the writer only after the return expression runs, so it is flushed
        // here first.
        writer.Flush();
        return stream.ToArray();
    }

    [Fact]
    public void CompressedFileReads()
    {
        var content = new MemoryStream();
        // The using blocks close the gzip stream before ToArray, which ends the compressed data;
        // leaveOpen keeps the MemoryStream readable.
        using (var gzip = new GZipStream(content, CompressionMode.Compress, leaveOpen: true))
        using (var writer = new PanFileContentWriter(gzip))
            writer.WriteContent(Tablature("Zipped"), "token");

        var read = PanFileReader.ReadFromBytes([.. Header(8, true), .. content.ToArray()]);

        Assert.True(read.IsSuccess, read.Error);
        Assert.Equal("Zipped", read.Value.Content.Name);
        Assert.Equal("token", read.Value.AccessToken);
    }

    [Fact]
    public void UnknownVersionOrBadFileGivesFailure()
    {
        var unknown = PanFileReader.ReadFromBytes([.. Header(42, false), 1, 2, 3]);
        var notPan = PanFileReader.ReadFromBytes(Encoding.UTF8.GetBytes("hello world"));
        // The first 40 bytes of a valid file: the header passes, the body ends early, and the
        // failure keeps the exception instead of throwing it.
        var truncated = PanFileReader.ReadFromBytes(PanFileWriter.WriteBytes(new PanFile { Content = Tablature("T") }).Value[..40]);

        Assert.False(unknown.IsSuccess);
        Assert.Contains("42", unknown.Error);
        Assert.False(notPan.IsSuccess);
        Assert.False(truncated.IsSuccess);
        Assert.NotNull(truncated.Exception);
    }

    [Fact]
    public void Version3FileWithLegacyHandpanReads()
    {
        var stream = new MemoryStream();
        stream.Write(Header(3, false));
        // This writer is never disposed; the Flush before ToArray pushes its bytes into the
        // stream.
        var w = new BinaryWriter(stream, Encoding.UTF8);
        w.Write("Old song"); w.Write("Artist"); w.Write("");
        w.Write(1); // tracks
        w.Write("Track"); w.Write((byte)100); w.Write(0.0);
        // legacy handpan: a ding and 8 ring notes, first note centred
        w.Write("Kurd"); w.Write(""); w.Write("D Kurd"); w.Write(false);
        w.Write(0); w.Write(8); w.Write(1); w.Write(0); w.Write(0);
        string[] pitches = ["D3", "A3", "Bb3", "C4", "D4", "E4", "F4", "G4", "A4"];
        w.Write(pitches.Length);
        for (var i = 0; i < pitches.Length; i++)
        {
            // The notation of the note at index 2 is "2" and its pitch is "Bb3", which the test
            // later expects to read back as ENote.Bflat.
            w.Write(true); w.Write(i == 0); w.Write(i == 0 ? "D" : i.ToString()); w.Write(pitches[i]);
        }
        w.Write(1); w.Write((short)0); w.Write((byte)0); w.Write((byte)2); // beats
        w.Write(0); // split subdivisions
        w.Write(2); // notes, the second written out of column order
        // The first note is at subdivision 1 and the second at 0; the read notes come back in
        // subdivision order, so the second one lands first.
        w.Write((byte)ENotation.Tonefield2); w.Write((byte)0); w.Write((short)1); w.Write((byte)3); w.Write((byte)0); w.Write(false); w.Write(false);
        // The code just past the regular notations reads back as TakSlap.
        w.Write((byte)(ENotation.END_RegularNotation + 1)); w.Write((byte)0); w.Write((short)0); w.Write((byte)3); w.Write((byte)0); w.Write(false); w.Write(true);
        w.Write(0); // annotations
        // The empty subsection string reads back as null.
        w.Write(1); w.Write((byte)2); w.Write(false); w.Write("Verse"); w.Write(""); // bars
        // The single bar has 2 beats, so absolute beat 1 reads back as bar 0, beat 1.
        w.Write(1); w.Write(100f); w.Write((short)1); w.Write(100f); w.Write((byte)0); // tempo at absolute beat 1
        w.Flush();

        var read = PanFileReader.ReadFromBytes(stream.ToArray());

        Assert.True(read.IsSuccess, read.Error);
        var tab = Assert.IsType<TablatureModel>(read.Value.Content);
        var track = tab.Tracks.Single();
        Assert.Equal("Kurd", track.HandpanModel.Name);
        var ding = track.HandpanModel.Notes.Single(n => n.CustomNotation == "D");
        Assert.Equal((ENote.D, 3, true), (ding.NoteName, ding.Octave, ding.IsDingPitch));
        Assert.Equal(ENote.Bflat, track.HandpanModel.Notes.Single(n => n.CustomNotation == "2").NoteName);
        Assert.Equal([(short)0, (short)1], track.Notes.Select(n => n.SubdivisionIndex));
        Assert.Equal((byte)ENotation.TakSlap, track.Notes[0].Note);
        Assert.Equal("Verse", tab.Bars[0].Section);
        Assert.Null(tab.Bars[0].Subsection);
        Assert.Equal((0, 1), ((int)tab.TempoVariations[0].BarIndex, (int)tab.TempoVariations[0].BeatIndex));
    }
}
