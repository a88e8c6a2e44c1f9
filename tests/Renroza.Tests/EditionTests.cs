/*
 * Builds a fresh editor from the desktop services on an in-memory tablature and drives its Edition
 * module as a user would: select a cell or range, then run a command or its async method. Two
 * helpers carry the checks. AssertUndoRedoAsync snapshots the tablature as JSON, runs the change,
 * and expects a different snapshot and one more undo entry; it then undoes and redoes, comparing
 * against both snapshots. AssertRefused expects the snapshot and the undo count to stay as they
 * were. Commands act on whatever selection the last Select call left, so several steps rely on a
 * selection made earlier.
 */
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Services;
using Renroza.UndoRedo;
using Renroza.ViewModels;

namespace Renroza.Tests;

/// <summary>
/// Editing through EditorModule_Edition on a new tablature (eight empty bars of four beats, one
/// track): each change does what its command says, undo gives back the state before, redo the
/// state after; changes on an empty or refused selection leave the tablature and the undo stack
/// as they were. The editor comes from the program's services (needs the app referenced, its
/// internals visible).
/// </summary>
public class EditionTests : TestBase
{
    /// <summary>
    /// Builds the grid a new file gets: DefaultBarsCount bars of DefaultNumberOfBeats beats, one
    /// Kurd 9 track with no notes, and a single tempo variation. canEditStructure is false only in
    /// the read-only test, where bar and split commands must be refused.
    /// </summary>
    private static async Task<TablatureEditorViewModel> NewTablatureAsync(bool canEditStructure = true)
    {
        var services = await DesktopServicesAsync();

        var content = new TablatureModel
        {
            Name = "New", Artist = "", Infos = "",
            Bars = [.. Enumerable.Range(0, TempoTrack.DefaultBarsCount).Select(_ => new BarModel { NumberOfBeats = TempoTrack.DefaultNumberOfBeats })],
            TempoVariations = [new TempoVariationModel(0, 0, TempoTrack.DefaultTempo, TempoTrack.DefaultTempo, 0)],
            Tracks =
            [
                new TrackModel
                {
                    // Beats are numbered flat over the whole track and split into bar and beat:
                    // with four beats a bar, index 9 becomes bar 2, beat 1. Four subdivisions a
                    // beat make a bar sixteen columns wide and eight bars 128 columns, and the
                    // column numbers used in the tests below rest on this.
                    Name = "D Kurd 9", Volume = 50, HandpanModel = Kurd9(), SplitSubdivisions = [], Notes = [], Annotations = [],
                    // Four subdivisions a beat, as a new tablature has them.
                    Beats = [.. Enumerable.Range(0, TempoTrack.DefaultBarsCount * TempoTrack.DefaultNumberOfBeats).Select(i => new BeatModel { BarIndex = (short)(i / TempoTrack.DefaultNumberOfBeats), BeatIndex = (byte)(i % TempoTrack.DefaultNumberOfBeats), NumberOfSubdivision = 4 })],
                },
            ],
        };

        // The view model is resolved from the same provider as the rest of the app. FileInfo,
        // whose edit rights the refusal tests depend on, is set before InitializeAsync loads the
        // content, and Activate comes last.
        var editor = services.GetRequiredService<TablatureEditorViewModel>();
        editor.FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.New, AccessToken = PanFile.DefaultAccessToken, FileName = "New",
            CanEdit = true, CanEditStructure = canEditStructure,
        };
        // A false result from InitializeAsync fails the setup here, before any test step runs.
        Assert.True(await editor.InitializeAsync(content));
        editor.Activate();
        return editor;
    }

    /// <summary>
    /// Every test works on the single track at index 0. Note reads a cell by column and lane, and
    /// InstrumentNote picks the instrument key whose handpan part matches.
    /// </summary>
    private static TrackViewModel Track(TablatureEditorViewModel editor) => editor.Tablature.Tracks[0];

    private static TablatureNote Note(TablatureEditorViewModel editor, int subdivision, int lane) => Track(editor).Subdivisions[subdivision][lane];

    private static HandpanNoteViewModel InstrumentNote(TablatureEditorViewModel editor, EHandpanPart part) =>
        Track(editor).Instrument!.Notes.First(n => n.HandpanPart == part);

    /// <summary>
    /// The snapshot is the model produced by ToModel, not the view models, so undo and redo are
    /// judged on the tablature data and not on view state such as the selection. IncludeFields
    /// makes System.Text.Json serialize public fields too, which it skips by default.
    /// </summary>
    private static string State(TablatureEditorViewModel editor) =>
        JsonSerializer.Serialize(editor.Tablature.ToModel(), new JsonSerializerOptions { IncludeFields = true });

    /// <summary>
    /// The change alters the tablature, undo restores the state before, redo the state after.
    /// </summary>
    private static async Task AssertUndoRedoAsync(TablatureEditorViewModel editor, Func<Task> change)
    {
        // The undo count must rise by exactly one, so a change recorded as several entries, or as
        // none, fails even when the tablature changed.
        var before = State(editor);
        var undoCount = editor.Tablature.UndoStack.Count;
        await change();
        var after = State(editor);
        Assert.NotEqual(before, after);
        Assert.Equal(undoCount + 1, editor.Tablature.UndoStack.Count);
        Assert.True(editor.Edition.CanUndo);

        // Comparing against both snapshots checks that undo returns exactly the earlier state and
        // that redo replays this change, not merely some change.
        editor.Edition.UndoCommand.Execute(null);
        Assert.Equal(before, State(editor));
        Assert.True(editor.Edition.CanRedo);

        editor.Edition.RedoCommand.Execute(null);
        Assert.Equal(after, State(editor));
    }

    /// <summary>
    /// Takes a synchronous Action. The tablature and the undo stack are compared right after the
    /// call returns, so a refusal means no change and no undo entry.
    /// </summary>
    private static void AssertRefused(TablatureEditorViewModel editor, Action change)
    {
        var before = State(editor);
        var undoCount = editor.Tablature.UndoStack.Count;
        change();
        Assert.Equal(before, State(editor));
        Assert.Equal(undoCount, editor.Tablature.UndoStack.Count);
    }

    /// <summary>
    /// The selection is set first because WriteNoteAsync writes into the selected cell. Later steps
    /// in a test can rely on the selection this leaves behind.
    /// </summary>
    private static Task WriteAsync(TablatureEditorViewModel editor, int subdivision, int lane, EHandpanPart part)
    {
        editor.SelectInCurrentTrack(subdivision, lane);
        return editor.Edition.WriteNoteAsync(InstrumentNote(editor, part));
    }

    /// <summary>
    /// Builds a rectangular selection on track 0, from column from to column to and from lane
    /// fromLane to lane toLane. The defaults cover lanes 0 to 3, all four lanes a column has in
    /// these tests.
    /// </summary>
    private static void SelectRange(TablatureEditorViewModel editor, int from, int to, int fromLane = 0, int toLane = 3) =>
        editor.Select(new Selection(Track(editor), from, fromLane, from, to, fromLane, toLane));

    [AvaloniaFact]
    public async Task WritingNotesInTwoLanes_WritesThem_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        // Lanes 0 and 2 of the same column are written in turn, each checked as its own undoable
        // step, and both notes must still be there at the end.
        await AssertUndoRedoAsync(editor, () => WriteAsync(editor, 0, 0, EHandpanPart.DingDome));
        await AssertUndoRedoAsync(editor, () => WriteAsync(editor, 0, 2, EHandpanPart.Tonefield1));
        Assert.Equal((ENotation.Ding, ENotation.Tonefield1), (Note(editor, 0, 0).Note, Note(editor, 0, 2).Note));
    }

    [AvaloniaFact]
    public async Task EffectVelocityFingerRollFillAndErase_ChangeTheNote_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        // This write leaves the selection on column 0, lane 1, so every command below applies to
        // that one note.
        await WriteAsync(editor, 0, 1, EHandpanPart.Tonefield1);

        await AssertUndoRedoAsync(editor, async () => editor.Edition.AddNoteEffectCommand.Execute(NoteEffect.Muted));
        Assert.Equal(NoteEffect.Muted, Note(editor, 0, 1).Effect);

        await AssertUndoRedoAsync(editor, () => editor.Edition.IncreaseOrDecreaseNuanceAsync(true));
        Assert.Equal(3, Note(editor, 0, 1).Velocity);

        await AssertUndoRedoAsync(editor, async () => editor.Edition.FingerRollCommand.Execute(null));
        Assert.True(Note(editor, 0, 1).IsFingerRoll);

        // The fill color is passed as one of the editor's AvailableFillColors entries, looked up
        // by its color, not as a bare color value.
        var blue = editor.AvailableFillColors.First(c => c.FillColor == RenrozaColor.Blue);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.NoteFillColorCommand.Execute(blue));
        Assert.Equal(RenrozaColor.Blue, Note(editor, 0, 1).Background);

        // Erasing comes last, after the note has gained an effect, a velocity step, a roll and a
        // fill, so the reset is checked against a fully decorated cell.
        await AssertUndoRedoAsync(editor, async () => editor.Edition.ResetCellCommand.Execute(null));
        Assert.False(Note(editor, 0, 1).HasNote());
    }

    [AvaloniaFact]
    public async Task SwapHands_ExchangesTheLanes_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        await WriteAsync(editor, 0, 0, EHandpanPart.DingDome);
        await WriteAsync(editor, 0, 1, EHandpanPart.Tonefield1);
        // Selects column 0 over lanes 0 to 3. The swap mirrors the lanes, 0 to 3 and 1 to 2, so
        // the Ding from lane 0 ends in lane 3, the Tonefield1 from lane 1 ends in lane 2, and lane
        // 0 is left empty.
        SelectRange(editor, 0, 0);

        await AssertUndoRedoAsync(editor, async () => editor.Edition.SwapHandsCommand.Execute(null));
        Assert.Equal((ENotation.Ding, ENotation.Tonefield1), (Note(editor, 0, 3).Note, Note(editor, 0, 2).Note));
        Assert.False(Note(editor, 0, 0).HasNote());
    }

    [AvaloniaFact]
    public async Task AddAndDeleteBar_ChangeTheBarCount_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        var bars = editor.Tablature.TempoTrack.BarsCount;

        // Adding a bar must grow the tempo track and the track's bar list together, and both
        // counts are checked as one tuple.
        await AssertUndoRedoAsync(editor, async () => editor.Edition.AddBarCommand.Execute(false));
        Assert.Equal((bars + 1, bars + 1), (editor.Tablature.TempoTrack.BarsCount, Track(editor).Bars.Count));

        // Selecting the first column of bar 2 points DeleteBar at that bar. After the earlier
        // addition, the count drops back to the starting value.
        editor.SelectInCurrentTrack(Track(editor).Bars[2].FirstSubdivisionIndex, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.DeleteBarCommand.Execute(null));
        Assert.Equal(bars, Track(editor).Bars.Count);
    }

    [AvaloniaFact]
    public async Task BeatsSubdivisionsAndSplit_ChangeTheGrid_UndoRedo()
    {
        var editor = await NewTablatureAsync();

        // Setting three beats must reshape both the track's first bar and the tempo track, which
        // are checked separately.
        await AssertUndoRedoAsync(editor, async () => editor.Edition.ChangeNumberOfBeatsPerBarCommand.Execute(3));
        Assert.Equal(3, Track(editor).Bars[0].Count);
        Assert.Equal(3, editor.Tablature.TempoTrack.GetNumberOfBeatsInBar(0));

        // Column 0 is reselected before each of the next two commands. One increase takes the
        // first beat from four subdivisions to six.
        editor.SelectInCurrentTrack(0, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.IncreaseBeatSubdivisionCommand.Execute(null));
        Assert.Equal(6, Track(editor).Bars[0][0].Count);

        editor.SelectInCurrentTrack(0, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.SplitCommand.Execute(null));
        Assert.True(Track(editor).Subdivisions[0].IsSplit);
    }

    [AvaloniaFact]
    public async Task TempoChanges_ImmediateAndTransition_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        var tempoTrack = editor.Tablature.TempoTrack;
        var duration = editor.Tablature.GetDuration();

        // The tempo change goes in at the first column of bar 1. At 60 the tablature must last
        // longer than before, and the change must then count as removable.
        editor.SelectInCurrentTrack(Track(editor).Bars[1].FirstSubdivisionIndex, 0);
        await AssertUndoRedoAsync(editor, () => editor.Edition.TryExecuteAsync(new ImmediateTempoVariationCommand { Selection = editor.Selection, Tempo = 60 }));
        Assert.Equal(60, tempoTrack.GetBeat(1, 0).Tempo);
        Assert.True(editor.Tablature.GetDuration() > duration);
        Assert.True(editor.Edition.CanRemoveTempoChange);

        // The transition starts at bar 3 and goes from 60 to 180 with a Duration of 4, and 180 is
        // read at bar 4, beat 0. RemoveTempoChange then acts on the variation at bar 3, since the
        // selection is still there.
        editor.SelectInCurrentTrack(Track(editor).Bars[3].FirstSubdivisionIndex, 0);
        await AssertUndoRedoAsync(editor, () => editor.Edition.TryExecuteAsync(new TransitionTempoVariationCommand { Selection = editor.Selection, FromTempo = 60, ToTempo = 180, Duration = 4 }));
        Assert.Equal(180, tempoTrack.GetBeat(4, 0).Tempo);

        await AssertUndoRedoAsync(editor, async () => editor.Edition.RemoveTempoChangeCommand.Execute(null));
        Assert.Null(tempoTrack.FindVariation(3, 0));
    }

    [AvaloniaFact]
    public async Task AnnotationAndSection_AreSet_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        // The annotation and the section are both attached to the first column of bar 2. The
        // section must then be the only entry in the editor's Sections list, pointing at bar 2.
        editor.SelectInCurrentTrack(Track(editor).Bars[2].FirstSubdivisionIndex, 0);

        await AssertUndoRedoAsync(editor, () => editor.Edition.TryExecuteAsync(new AnnotationCommand { Selection = editor.Selection, NewAnnotation = "slowly" }));
        Assert.Equal("slowly", editor.SelectedSubdivision!.Annotation);

        await AssertUndoRedoAsync(editor, () => editor.Edition.TryExecuteAsync(new EditSectionCommand { Selection = editor.Selection, NewSection = "Verse", NewSubsection = "" }));
        Assert.Equal("Verse", editor.Tablature.TempoTrack.Bars[2].Section);
        Assert.Equal(2, Assert.Single(editor.Sections.Sections).BarIndex);
    }

    [AvaloniaFact]
    public async Task FindAndReplace_ReplacesTheNotes_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        // Tonefield1 goes in at column 0 and at column 20, which lies in bar 1, so only
        // SearchInWholeTablature lets one command reach both. The selection passed is the one left
        // by the second write.
        await WriteAsync(editor, 0, 1, EHandpanPart.Tonefield1);
        await WriteAsync(editor, 20, 2, EHandpanPart.Tonefield1);

        await AssertUndoRedoAsync(editor, () => editor.Edition.TryExecuteAsync(new FindAndReplaceCommand
        {
            Selection = editor.Selection,
            SearchInWholeTablature = true,
            NotesToReplace = new() { [ENotation.Tonefield1] = ENotation.Tonefield2 },
        }));
        Assert.Equal((ENotation.Tonefield2, ENotation.Tonefield2), (Note(editor, 0, 1).Note, Note(editor, 20, 2).Note));
    }

    [AvaloniaFact]
    public async Task CopyPaste_BarsAndNotes_LandAtTheSelection_UndoRedo()
    {
        var editor = await NewTablatureAsync();
        await WriteAsync(editor, 0, 0, EHandpanPart.DingDome);
        await WriteAsync(editor, 5, 1, EHandpanPart.Tonefield1);

        // Bar 0 pasted on bar 3.
        SelectRange(editor, 0, Track(editor).Bars[0].LastSubdivisionIndex);
        // Bar 0 is columns 0 to 15, so the copy holds the Ding at column 0 and the Tonefield1 at
        // column 5. Pasted from bar 3's first column, 48, they land at 48 and 53.
        editor.Edition.CopyBarsCommand.Execute(null);
        Assert.True(editor.Edition.CanPaste);
        var bar3 = Track(editor).Bars[3].FirstSubdivisionIndex;
        editor.SelectInCurrentTrack(bar3, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.PasteCommand.Execute(null));
        Assert.Equal((ENotation.Ding, ENotation.Tonefield1), (Note(editor, bar3, 0).Note, Note(editor, bar3 + 5, 1).Note));

        // The columns 0 to 5 pasted from column 40.
        SelectRange(editor, 0, 5);
        // CopyNotes on columns 0 to 5 copies cells rather than bars. Pasted from column 40,
        // offsets 0 and 5 give columns 40 and 45.
        editor.Edition.CopyNotesCommand.Execute(null);
        editor.SelectInCurrentTrack(40, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.PasteCommand.Execute(null));
        Assert.Equal((ENotation.Ding, ENotation.Tonefield1), (Note(editor, 40, 0).Note, Note(editor, 45, 1).Note));
    }

    [AvaloniaFact]
    public async Task NotesPastedPastTheEnd_AddBarsToEveryTrack()
    {
        var editor = await NewTablatureAsync();
        await WriteAsync(editor, 0, 0, EHandpanPart.DingDome);
        // Thirty-two columns, two bars' worth, are copied, and only column 0 holds a note.
        SelectRange(editor, 0, 31);
        editor.Edition.CopyNotesCommand.Execute(null);

        // The paste starts at the last bar's first column, 112 out of 128. It runs to column 143,
        // so it needs columns 128 to 143: one new bar of sixteen.
        var lastBar = Track(editor).Bars[^1];
        editor.SelectInCurrentTrack(lastBar.FirstSubdivisionIndex, 0);
        await AssertUndoRedoAsync(editor, async () => editor.Edition.PasteCommand.Execute(null));
        // Thirty-two columns from the last bar's start need one bar more, not two.
        Assert.Equal(TempoTrack.DefaultBarsCount + 1, editor.Tablature.TempoTrack.BarsCount);
        Assert.Equal(ENotation.Ding, Note(editor, lastBar.FirstSubdivisionIndex, 0).Note);
    }

    [AvaloniaFact]
    public async Task EmptyOrInvalidSelections_AreRefused()
    {
        var editor = await NewTablatureAsync();

        // Nothing to erase, no note to take an effect or a finger roll, nothing to swap.
        editor.SelectInCurrentTrack(0, 0);
        // Column 0, lane 0 is empty in the new tablature, so each of these four commands has
        // nothing to act on.
        AssertRefused(editor, () => editor.Edition.ResetCellCommand.Execute(null));
        AssertRefused(editor, () => editor.Edition.AddNoteEffectCommand.Execute(NoteEffect.Muted));
        AssertRefused(editor, () => editor.Edition.FingerRollCommand.Execute(null));
        AssertRefused(editor, () => editor.Edition.SwapHandsCommand.Execute(null));

        // A tablature keeps one bar at least.
        SelectRange(editor, 0, Track(editor).Subdivisions.Count - 1);
        // The range spans every column of every bar, so deleting it would leave no bar.
        AssertRefused(editor, () => editor.Edition.DeleteBarCommand.Execute(null));

        // The same note again, and an empty clipboard.
        await WriteAsync(editor, 0, 0, EHandpanPart.DingDome);
        // After WriteAsync the selection still holds the Ding, so writing the Ding again is the
        // no-change case. Nothing has been copied in this editor, so paste is unavailable.
        AssertRefused(editor, () => editor.Edition.WriteNoteAsync(InstrumentNote(editor, EHandpanPart.DingDome)));
        Assert.False(editor.Edition.CanPaste);
        AssertRefused(editor, () => editor.Edition.PasteCommand.Execute(null));

        // The first beat's tempo cannot be removed.
        AssertRefused(editor, () => editor.Edition.RemoveTempoChangeCommand.Execute(null));
    }

    [AvaloniaFact]
    public async Task ReadOnlyFileOrStructureWithoutRight_IsRefused()
    {
        // Without the structure right, adding a bar and splitting are refused, while writing a
        // note still goes on the undo stack.
        var editor = await NewTablatureAsync(canEditStructure: false);
        AssertRefused(editor, () => editor.Edition.AddBarCommand.Execute(false));
        AssertRefused(editor, () => editor.Edition.SplitCommand.Execute(null));
        await AssertUndoRedoAsync(editor, () => WriteAsync(editor, 0, 0, EHandpanPart.DingDome));

        // The lowered CanEdit on FileInfo is applied through SetCanEdit. Afterwards both writing
        // and undoing the note written above are refused, although the undo stack still holds that
        // note.
        editor.FileInfo.CanEdit = false;
        editor.SetCanEdit();
        AssertRefused(editor, () => editor.Edition.WriteNoteAsync(InstrumentNote(editor, EHandpanPart.Tonefield1)));
        AssertRefused(editor, () => editor.Edition.UndoCommand.Execute(null));
    }
}
