/*
 * Exercises the app's BASS-based audio path: previewing a sample, timed playback with speed and
 * looping, reporting a missing sample, and exporting to a file. Each test instance registers an
 * exception reporter that records what it receives, then initialises audio. TwoBars builds an
 * eight-beat tablature whose notes alternate between two samples, Player wires it to a playback
 * engine and editor the way the app does, and Play runs playback to its end while logging the time
 * and cursor subdivision of every note.
 */
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.Playback;
using Renroza.ViewModels;
using Un4seen.Bass;

namespace Renroza.Tests;

// Needs the app and stubs/Bass referenced, and the app's internals visible to this assembly
// (BASSAudioEngine is internal). BASS (the stand-in) is one process-wide library, started once.
public class AudioTests : TestBase
{
    /// <summary>
    /// The list is locked when it is written and when a test reads it, since reports may arrive
    /// from playback threads.
    /// </summary>
    public class RecordingReporter : IExceptionReporter
    {
        public readonly List<Exception> Reported = new();
        public void Report(Exception e) { lock (Reported) Reported.Add(e); }
        public Task ReportAsync(Exception e) { Report(e); return Task.CompletedTask; }
    }

    private readonly RecordingReporter _reporter = new();

    /// <summary>
    /// Runs before every test; the constructor cannot await, so audio start-up is waited on
    /// synchronously.
    /// </summary>
    public AudioTests()
    {
        InitIoC(services => services.AddSingleton<IExceptionReporter>(_reporter));
        InitAudioAsync().GetAwaiter().GetResult();
    }

    /// <summary>Two bars of 4 beats, one subdivision a beat: a ding on even beats, tonefield 1 on odd ones.</summary>
    private static TablatureViewModel TwoBars(float tempo, string tonefieldSample = "A3.wav")
    {
        // Beat i lands in bar i/4 at beat i%4, and note i is on subdivision i; for example i = 5
        // gives bar 1, beat 1, with a Tonefield1 note because 5 is odd.
        var model = new TablatureModel
        {
            Name = "Two bars", Artist = "", Infos = "",
            Bars = [new BarModel { NumberOfBeats = 4 }, new BarModel { NumberOfBeats = 4 }],
            TempoVariations = [new TempoVariationModel(0, 0, tempo, tempo, 0)],
            Tracks =
            [
                new TrackModel
                {
                    Name = "Track", Volume = 100, HandpanModel = Kurd9(), SplitSubdivisions = [], Annotations = [],
                    Beats = [.. Enumerable.Range(0, 8).Select(i => new BeatModel { BarIndex = (short)(i / 4), BeatIndex = (byte)(i % 4), NumberOfSubdivision = 1 })],
                    Notes = [.. Enumerable.Range(0, 8).Select(i => new NoteModel { SubdivisionIndex = (short)i, Note = (byte)(i % 2 == 0 ? ENotation.Ding : ENotation.Tonefield1) })],
                },
            ],
        };
        var tablature = model.ToViewModel();
        var track = tablature.Tracks[0];
        // The track's maps (notations, animation ids) as the editor builds them at opening; then the samples played here.
        new EditorModule_Track(null!, null!, null!, new ApplicationSettings(), null!).InitializeTrack(track);
        // Assigned after InitializeTrack, so this map is the one in place during playback.
        track.NotationToSampleName = new() { [ENotation.Ding] = "DD3.wav", [ENotation.Tonefield1] = tonefieldSample };
        tablature.SelectedTrack = track;
        tablature.Selection = new Selection(track, 0, 0);
        return tablature;
    }

    private static (BASSPlaybackEngine Engine, TablatureEditorViewModel Editor) Player(TablatureViewModel tablature)
    {
        // A new engine for each call, so a second Player in the same test starts from a clean
        // state.
        var engine = new BASSPlaybackEngine(new BASSAudioEngine(), new ApplicationSettings());
        var editor = new TablatureEditorViewModel { Tablature = tablature, FileInfo = new OpenFileInfo(), Playback = new EditorModule_Playback(engine, new PlaybackAnimationManager(engine)) };
        // Init runs only after Playback is assigned, since it is given the editor that now holds
        // it.
        editor.Playback.Init(editor);
        editor.SelectedSubdivision = tablature.Selection!.SelectedSubdivision; // as the editor's Select sets it
        return (engine, editor);
    }

    /// <summary>Plays and answers, for each played note, the seconds since the start and the cursor's subdivision.</summary>
    private static List<(double At, int Subdivision)> Play(BASSPlaybackEngine engine, TablatureEditorViewModel editor, int stopAfterNotes = int.MaxValue)
    {
        var played = new List<(double, int)>();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        engine.NotePlayed += _ =>
        {
            // The cursor is read inside the handler, so each entry pairs the note with the
            // position at the moment it was reported.
            var cursor = engine.PositionSecondsToVector(engine.GetPlaybackCurrentPosition());
            lock (played) played.Add((clock.Elapsed.TotalSeconds, cursor.SubdivisionIndex));
            // The count equals stopAfterNotes exactly once; with the default int.MaxValue it never
            // does, and playback runs to its end.
            if (played.Count == stopAfterNotes) Task.Run(engine.StopPlayback);
        };
        engine.StartPlayback(editor);
        // Polls every 20 ms for at most 1000 rounds, about 20 s, before the assertion declares
        // playback stuck.
        for (int i = 0; i < 1000 && engine.IsPlaying(); i++)
            Thread.Sleep(20);
        Assert.False(engine.IsPlaying(), "playback did not stop");
        return played;
    }

    [Fact]
    public void PreviewLoadsTheSampleOnceAndPlaysIt()
    {
        var engine = new BASSAudioEngine();
        var loaded = new List<int>();
        var played = new List<int>();
        Action<int> onLoad = loaded.Add;
        Action<int, int> onPlay = (_, sample) => played.Add(sample);
        BassStandIn.SampleLoaded += onLoad;
        BassStandIn.ChannelPlayed += onPlay;
        try
        {
            var ding = new NoteSampleViewModel(ENote.D, 3, true);
            engine.Play(ding);
            engine.Play(ding, volume: 0.5f);
            // Two plays but only one load: the second play reuses the sample that the first one
            // loaded.
            Assert.Single(loaded);
            Assert.Equal(new[] { loaded[0], loaded[0] }, played);
            // The note D, octave 3, with true resolves to the sample file DD3.wav.
            Assert.Equal(loaded[0], engine.GetOrLoadSample("DD3.wav"));
        }
        finally
        {
            // The events are static, so the handlers are removed even when an assertion fails,
            // keeping them out of later tests.
            BassStandIn.SampleLoaded -= onLoad;
            BassStandIn.ChannelPlayed -= onPlay;
            engine.FreeAllSamples();
        }
    }

    [Fact]
    public void PlaybackReportsNotesAndCursorInOrderAndStopsAtTheEnd()
    {
        // At 240 beats per minute, 60 / 240 = 0.25 s per beat.
        var (engine, editor) = Player(TwoBars(tempo: 240)); // a beat every 0.25 s
        var played = Play(engine, editor);

        Assert.Equal(Enumerable.Range(0, 8), played.Select(p => p.Subdivision));
        for (int i = 1; i < played.Count; i++)
            Assert.InRange(played[i].At - played[0].At, i * 0.25 - 0.1, i * 0.25 + 0.1);
        Assert.False(editor.IsPlaying);
    }

    [Fact]
    public void SpeedAndLoopChangeTimingAndOrder()
    {
        var (engine, editor) = Player(TwoBars(tempo: 240));
        editor.Playback.SpeedRatio = 50; // half speed: a beat every 0.5 s
        // Without this wait the speed change would not yet have reached the engine when playback
        // starts.
        Thread.Sleep(300); // the editor passes speed changes on after 200 ms
        var slow = Play(engine, editor);
        Assert.Equal(8, slow.Count);
        // At half speed a beat takes 0.5 s, so note 7 comes 7 × 0.5 = 3.5 s after note 0.
        Assert.InRange(slow[7].At - slow[0].At, 3.5 - 0.1, 3.5 + 0.1);

        (engine, editor) = Player(TwoBars(tempo: 240));
        editor.Playback.LoopEnabled = true;
        var track = editor.Tablature.Tracks[0];
        editor.Tablature.Selection = new Selection(track, 4, 0, 4, 7, 0, 0); // the second bar
        var looped = Play(engine, editor, stopAfterNotes: 10);
        // The loop restarts at subdivision 4 after 7; the tenth note stops playback, which ends
        // the sequence at 5.
        Assert.Equal(new[] { 4, 5, 6, 7, 4, 5, 6, 7, 4, 5 }, looped.Select(p => p.Subdivision));
    }

    [Fact]
    public void MissingSampleIsReportedAndPlaybackGoesOn()
    {
        var (engine, editor) = Player(TwoBars(tempo: 240, tonefieldSample: "NoSuchSample.wav"));
        var played = Play(engine, editor);

        // Every odd subdivision uses the missing sample and is therefore absent from the list.
        Assert.Equal(new[] { 0, 2, 4, 6 }, played.Select(p => p.Subdivision)); // the dings still play
        lock (_reporter.Reported)
            Assert.Contains(_reporter.Reported, e => e is FileNotFoundException && e.Message.Contains("NoSuchSample.wav"));
    }

    [Theory]
    [InlineData(EncodingFormat.Wav)]
    [InlineData(EncodingFormat.Mp3)]
    public void EncodingWritesTheTablaturesDuration(EncodingFormat format)
    {
        // At 120 beats per minute a beat is 0.5 s, so 8 beats give 4 s.
        var tablature = TwoBars(tempo: 120); // 8 beats of 0.5 s
        var service = new BASSEncodingService(new BASSAudioEngine(), new ApplicationSettings());
        string path = Path.Combine(Path.GetTempPath(), $"audiotest-{Guid.NewGuid():N}.{format.ToString().ToLower()}");
        try
        {
            service.Encode(tablature, tablature.Selection!, [.. tablature.Tracks], false, format, false, path);

            // A WAV header (the MP3 stand-in encoder writes its input in the same container),
            // then 4 s of 44100 Hz mono 16-bit data.
            byte[] file = File.ReadAllBytes(path);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(file, 0, 4));
            // The 32-bit value at byte 40 is the data chunk size of the 44-byte header: 4 × 44100
            // × 2 = 352800 bytes, so the whole file is 352844 bytes.
            Assert.Equal(4 * 44100 * 2, BitConverter.ToInt32(file, 40));
            Assert.Equal(44 + 4 * 44100 * 2, file.Length);
        }
        finally
        {
            // The temporary file is removed even when an assertion fails.
            File.Delete(path);
        }
    }
}
