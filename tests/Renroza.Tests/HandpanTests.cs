/*
 * Tests the handpan features on a D Kurd 9 built through HandpanEditorViewModel: tuning, numbering
 * conventions, the chord chart, transposition finding and note transposing, catalogue search, the
 * local HandpanStore and the handpans page list. MakeKurd is the shared builder most tests start
 * from. Sample picks each note's sample, and Values turns a handpan into part-to-pitch numbers for
 * comparison. Tests that touch the local table run DatabaseUpdater first. The two that call the
 * API start a local server and dispose of it through await using when the test ends.
 */
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.DAL;
using Renroza.Services.Handpan;
using Renroza.Services.User;
using Renroza.ViewModels;

namespace Renroza.Tests;

// Needs the app referenced. The handpan is built through the handpan editor as a user would:
// a D Kurd 9 (ding D3; A3 Bb3 C4 D4 E4 F4 G4 A4 around it).
public class HandpanTests : TestBase
{
    /// <summary>
    /// The eight circle notes in rising pitch. MakeKurd pairs entry i with the i-th circle note in
    /// HandpanPart order, so the lowest part gets A3 and the count must match the eight circle
    /// notes.
    /// </summary>
    private static readonly (ENote Note, int Octave)[] KurdNotes =
    [
        (ENote.A, 3), (ENote.Bflat, 3), (ENote.C, 4), (ENote.D, 4),
        (ENote.E, 4), (ENote.F, 4), (ENote.G, 4), (ENote.A, 4)
    ];

    /// <summary>
    /// With semitones set, every note moves up by that many, so semitones 2 gives an E3 ding and
    /// ring notes B3 to B4, as "E Kurd 9".
    /// </summary>
    internal static HandpanViewModel MakeKurd(string name = "D Kurd 9", int semitones = 0)
    {
        var editor = new HandpanEditorViewModel(null!, null!);
        // This gives the blank layout the first test checks: one ding dome and eight circle notes,
        // none with a sample yet.
        editor.Initialize(null, false);
        editor.Name = name;

        // Single throws unless the layout has exactly one ding dome.
        EditableHandpanNoteViewModel ding = editor.Notes.Single(n => n.IsDingDome());
        editor.SetNoteSample(ding, Sample(editor.DingSamples, ENote.D, 3, semitones));

        List<EditableHandpanNoteViewModel> ring = editor.Notes.Where(n => n.IsCircleNote()).OrderBy(n => n.HandpanPart).ToList();
        for (int i = 0; i < ring.Count; i++)
        {
            editor.SetNoteSample(ring[i], Sample(editor.NoteSamples, KurdNotes[i].Note, KurdNotes[i].Octave, semitones));
        }

        // Once every note has a sample, HasError is false; the blank editor in the first test
        // reports true.
        Assert.False(editor.HasError());
        HandpanViewModel handpan = editor.GetHandpan();
        // A DummyHandpanHost stands in for the view's host, so the handpan can be used without a
        // window.
        handpan.InitializeView(new DummyHandpanHost(), false);
        return handpan;
    }

    /// <summary>The note as spelt, or the pitch so many semitones higher.</summary>
    private static NoteSampleViewModel Sample(List<NoteSampleViewModel> samples, ENote note, int octave, int semitones)
        => semitones == 0
            ? samples.First(s => s.Note == note && s.Octave == octave)
            : samples.First(s => s.GetNumericValue() == MusicStatics.GetNumericValue(note, octave) + semitones);

    /// <summary>
    /// Notes without a sample are left out. ToDictionary would throw if two notes shared a
    /// HandpanPart.
    /// </summary>
    private static Dictionary<EHandpanPart, int> Values(HandpanViewModel handpan)
        => handpan.Notes.Where(n => n.NoteSample != null).ToDictionary(n => n.HandpanPart, n => n.NoteSample!.GetNumericValue());

    [Fact]
    public void Editor_NewHandpan_HasADingAndEightNotes_AndNeedsTheirSamples()
    {
        var editor = new HandpanEditorViewModel(null!, null!);
        editor.Initialize(null, false);

        Assert.Single(editor.Notes, n => n.IsDingDome());
        Assert.Equal(8, editor.Notes.Count(n => n.IsCircleNote()));
        Assert.True(editor.HasError());

        HandpanViewModel handpan = MakeKurd();
        Assert.Equal("D Kurd 9", handpan.Name);
        // Nine samples: the ding plus the eight circle notes set by MakeKurd.
        Assert.Equal(9, handpan.Notes.Count(n => n.NoteSample != null));
        Assert.Equal(ENote.D, handpan.Notes.Single(n => n.IsDingDome()).NoteSample!.Note);
    }

    [Fact]
    public void TuneUp_MovesEveryNoteOneSemitone()
    {
        HandpanViewModel handpan = MakeKurd();
        Assert.True(HandpanStatics.CanTuneUpOrDown(handpan.Notes, true));

        (HandpanViewModel tuned, _) = HandpanStatics.TuneUpOrDownAsync(handpan, true);

        Dictionary<EHandpanPart, int> before = Values(handpan);
        Dictionary<EHandpanPart, int> after = Values(tuned);
        // Tuning keeps the same parts and raises each pitch value by exactly one, so D3 becomes D3
        // + 1.
        Assert.Equal(before.Keys.OrderBy(k => k), after.Keys.OrderBy(k => k));
        Assert.All(before, pair => Assert.Equal(pair.Value + 1, after[pair.Key]));
        // The name changes with the pitch, but the part after the root stays " Kurd 9".
        Assert.NotEqual(handpan.Name, tuned.Name);
        Assert.EndsWith(" Kurd 9", tuned.Name);
    }

    [Fact]
    public void NumberingConventions_RenumberAsTheirRuleSays()
    {
        HandpanViewModel handpan = MakeKurd();
        // The circle notes sorted by pitch number. Both conventions below should number them in
        // this order.
        List<InteractiveHandpanNoteViewModel> byPitch = handpan.Notes.Where(n => n.IsCircleNote())
            .OrderBy(n => n.NoteSample!.GetNumericValue()).ToList();
        InteractiveHandpanNoteViewModel ding = handpan.Notes.Single(n => n.IsDingDome());

        // D for the ding, the others from the lowest to the highest.
        HandpanNumbering.SetNumbering(handpan.Notes, HandpanNumberingConvention.LowestToHighest_DForDing);
        Assert.Equal("D", ding.Notation);
        // The ding is lettered D, so numbering of the eight ring notes starts at 1.
        Assert.Equal(Enumerable.Range(1, 8).Select(i => i.ToString()), byPitch.Select(n => n.Notation));

        // Every note from the lowest, the ding (D3, the lowest) first.
        HandpanNumbering.SetNumbering(handpan.Notes, HandpanNumberingConvention.LowestToHighest);
        Assert.Equal("1", ding.Notation);
        // The ding, D3, is lower than A3, the lowest ring note, so it takes 1 and the ring goes 2
        // to 9.
        Assert.Equal(Enumerable.Range(2, 8).Select(i => i.ToString()), byPitch.Select(n => n.Notation));
    }

    [Fact]
    public void ChordChart_ListsTheChordsTheNotesMake()
    {
        HandpanViewModel handpan = MakeKurd();
        var chart = new ChordChartViewModel();
        chart.SetHandpan(handpan);

        List<ChordViewModel> chords = chart.ChordCategories.SelectMany(c => c.Chords).ToList();
        // D minor is D F A, all present on the instrument. F major (F A C) and Bb major (Bb D F)
        // also fit.
        ChordViewModel dMinor = chords.Single(c => c.RootNote == ENote.D && c.ChordType == EChordType.Minor);
        Assert.Contains(chords, c => c.RootNote == ENote.F && c.ChordType == EChordType.Major);
        Assert.Contains(chords, c => c.RootNote == ENote.Bflat && c.ChordType == EChordType.Major);
        // D F# A is not on a D Kurd.
        Assert.DoesNotContain(chords, c => c.RootNote == ENote.D && c.ChordType == EChordType.Major);

        chart.SelectChord(dMinor);
        // Selecting D minor sets ShowChord on D3, D4, F4, A3 and A4, and on no other note.
        Assert.All(handpan.Notes.Where(n => n.NoteSample != null), n =>
            Assert.Equal(n.NoteSample!.Note is ENote.D or ENote.F or ENote.A, n.ShowChord != null));
    }

    [Fact]
    public void TranspositionFinder_FindsTheShiftToTheSameScaleAHigher()
    {
        HandpanViewModel from = MakeKurd();
        // Every pitch two semitones higher, so the best shift should be +2.
        HandpanViewModel to = MakeKurd("E Kurd 9", semitones: 2);

        // Each note of the track played once.
        List<NoteTranspositionData> played = from.GetTranspositionData().ToList();
        // One play each gives every note the same weight in the search.
        played.ForEach(n => n.TimesPlayed = 1);

        var finder = new TranspositionFinder();
        finder.FindTranspositions(new TranspositionContext
        {
            FromNotes = played,
            FromScales = from.GetScales(),
            ToNotes = to.GetTranspositionData(),
            ToScales = to.GetScales()
        });

        // The first relevant transposition is taken as the best.
        TranspositionAttempt best = finder.RelevantTranspositions.First();
        Assert.Equal(2, best.SemitoneShift);
        Assert.True(best.IsFullTranspose);
    }

    [Fact]
    public void Transposer_MovesNotesAsTheChosenTranspositionSays()
    {
        // Tonefield1 maps to another tonefield, Tonefield2 to a pitch C5 given with no notation,
        // and Tonefield4 to None.
        var results = new Dictionary<ENotation, NoteTranspositionResult>
        {
            [ENotation.Tonefield1] = new(ENotation.Tonefield3),
            [ENotation.Tonefield2] = new(new MusicNote(ENote.C, 5)),
            [ENotation.Tonefield4] = new(ENotation.None),
        };
        var transposer = new Transposer(results, semitoneMod: 2, useSharp: true, customNotes: null);

        var moved = new TablatureNote(); moved.SetNote(ENotation.Tonefield1);
        var missing = new TablatureNote(); missing.SetNote(ENotation.Tonefield2);
        var deleted = new TablatureNote(); deleted.SetNote(ENotation.Tonefield4);
        // A note with no notation that only carries a desired pitch.
        var placeholder = new TablatureNote(); placeholder.SetNote(ENotation.None, desiredNote: new MusicNote(ENote.D, 4));

        foreach (TablatureNote note in new[] { moved, missing, deleted, placeholder })
            transposer.Transpose(note);

        Assert.Equal(ENotation.Tonefield3, moved.Note);
        // Tonefield2 keeps no notation but remembers C5 as its desired note.
        Assert.Equal(ENotation.None, missing.Note);
        Assert.True(new MusicNote(ENote.C, 5).Equals(missing.DesiredNote));
        Assert.False(deleted.HasNoteOrDesiredNote());
        // The desired D4 is moved by semitoneMod: D4 + 2 = E4.
        Assert.True(new MusicNote(ENote.E, 4).Equals(placeholder.DesiredNote));
    }

    /// <summary>
    /// A signed-out session: no token, every refresh answers Unauthorized, and an unauthorized
    /// answer does nothing.
    /// </summary>
    private class NoSession : IAuthSession
    {
        public string? GetAccessToken() => null;
        public Task<ApiRequestResult> TryRefreshTokenAsync() => Task.FromResult(ApiRequestResult.Unauthorized);
        public Task OnUnauthorizedAsync() => Task.CompletedTask;
    }

    // The catalogue is read without signing in; the search is the collection's (name or scale).
    [Fact]
    public async Task CatalogSearch_ReturnsTheStandInsMatchingEntries()
    {
        var (server, address) = await Renroza.ApiServer.Program.StartAsync();
        await using var _ = server;
        // The trailing slash lets relative request paths resolve below the server address.
        var api = new ApiClient(address + "/", new ApiHeaderHandler(() => new NoSession(), new ApplicationSettings())
        {
            InnerHandler = new HttpClientHandler()
        });
        var catalog = new HandpanCatalogService(null!, api, new HandpanCatalogCache(), null!);

        List<CatalogHandpanItem> items = await catalog.GetAllItemsAsync();
        // Search runs on the item view model, which matches on name or scale.
        List<string> found = items.Select(i => new CatalogHandpanItemViewModel(i))
            .Where(i => i.MatchesSearch("kurd")).Select(i => i.Name).ToList();

        Assert.Contains("D Kurd 9", found);
        Assert.Contains("C# Annaziska 9", found); // scale "Kurd / Annaziska"
        Assert.DoesNotContain("F Low Pygmy 9", found);

        CatalogHandpan? kurd = await catalog.GetAsync(items.Single(i => i.Name == "D Kurd 9").Id);
        Assert.Equal(9, kurd!.Notes.Count);
    }

    // The local table through HandpanStore: no user is signed in here, so the rows belong to the
    // empty user id and the store's events are what a list follows.
    [Fact]
    public async Task Store_SavesEditsDuplicatesAndDeletes_AndTellsTheList()
    {
        await new DatabaseUpdater().UpdateAsync();

        // No user is signed in, so the rows belong to the empty user id.
        var store = new HandpanStore(null!, new UserManager(null!, null!, null!, null!, null!), new KeyValueStore());
        var list = new List<UserHandpanItem>();
        // Replaces any entry with the same id, so an update does not add a second row.
        store.HandpanUpdated += e =>
        {
            list.RemoveAll(i => i.Id == e.Item.Id);
            list.Add(e.Item);
        };
        store.HandpanDeleted += id => list.RemoveAll(i => i.Id == id);

        HandpanViewModel kurd = MakeKurd();
        Assert.Equal(HandpanSaveResult.Saved, await store.SaveNewAsync(kurd, checkIfExists: true));
        // With checkIfExists, saving the same handpan again is refused and the list is unchanged.
        Assert.Equal(HandpanSaveResult.AlreadyExists, await store.SaveNewAsync(kurd, checkIfExists: true));
        Guid id = Assert.Single(list).Id;
        // The stored item has one note per note with a sample.
        Assert.Equal(kurd.Notes.Count(n => n.NoteSample != null), list[0].Notes.Count);

        (HandpanViewModel tuned, _) = HandpanStatics.TuneUpOrDownAsync(kurd, true);
        UserHandpanItem? edited = await store.UpdateAsync(id, tuned);
        Assert.Equal(tuned.Name, edited!.Name);
        ClientUserHandpan? stored = await store.GetAsync(id);
        int dingValue = stored!.ToViewModel().Notes.Single(n => n.IsDingDome()).NoteSample!.GetNumericValue();
        // The update was written: the stored ding is now D3 + 1.
        Assert.Equal(MusicStatics.GetNumericValue(ENote.D, 3) + 1, dingValue);

        HandpanViewModel copy = stored.ToViewModel();
        copy.Name += " (copy)";
        // Saved without checkIfExists, so the copy becomes a second row.
        Assert.Equal(HandpanSaveResult.Saved, await store.SaveNewAsync(copy));
        Assert.Equal(2, list.Count);

        Assert.True(await store.DeleteAsync(id));
        // Only the copy is left after the original is deleted.
        Assert.Equal(copy.Name, Assert.Single(list).Name);
        Assert.Null(await store.GetAsync(id));
    }

    // The handpans page lists the saved handpans; one saved while a search hides it is updated in
    // place, not listed twice.
    [Fact]
    public async Task Collection_AnEditOfAHandpanHiddenBySearch_KeepsOneEntry()
    {
        await new DatabaseUpdater().UpdateAsync();
        var (server, address) = await Renroza.ApiServer.Program.StartAsync();
        await using var running = server;
        var client = Client(OnlineClientServices(address, new MyTabsTests.YesDialogs())
            .AddSingleton<IAuthorizationService, AuthorizationService>()
            .AddSingleton<IAudioEngine, BASSAudioEngine>()
            .AddSingleton<EditorSettingsViewModel>()
            .AddSingleton<HandpanCatalogCache>()
            .AddTransient<HandpanCatalogService>()
            .AddTransient<ChordChartViewModel>()
            .AddTransient<SignUpViewModel>()
            .AddTransient<HandpanCollectionViewModel>()
            .BuildServiceProvider());
        // Signing up gives the saved handpans a real user.
        await SignUpAsync(client, "hana@example.com");
        var store = client.GetRequiredService<HandpanStore>();
        HandpanViewModel kurd = MakeKurd();
        Assert.Equal(HandpanSaveResult.Saved, await store.SaveNewAsync(kurd));
        var collection = client.GetRequiredService<HandpanCollectionViewModel>();
        await collection.LoadWithHandpanAsync();
        UserHandpanItemViewModel saved = Assert.Single(collection.PersonalHandpans);

        collection.SearchText = "pygmy";
        // The Kurd does not match "pygmy", so the list empties; the wait polls for this.
        await WaitUntilAsync(() => collection.PersonalHandpans.Count == 0);
        (HandpanViewModel tuned, _) = HandpanStatics.TuneUpOrDownAsync(kurd, true);
        // The edit arrives while the entry is filtered out of the list.
        Assert.NotNull(await store.UpdateAsync(saved.Id, tuned));

        collection.SearchText = "";
        // Clearing the search takes the side menu out of its Search state; after that the list
        // holds the single, updated entry.
        await WaitUntilAsync(() => collection.SideMenuState != SideMenuState.Search);
        Assert.Equal(tuned.Name, Assert.Single(collection.PersonalHandpans).Name);
    }
}
