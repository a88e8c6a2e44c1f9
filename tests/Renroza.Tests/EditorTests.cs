using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.Services;
using Renroza.ViewModels;
using Renroza.Views;
using Renroza.Views.Tablature.SceneGraph;

namespace Renroza.Tests;

/// <summary>
/// The editor screen through the program's classes: a tablature read from a .pan file is opened
/// in TablatureEditorViewModel and shown by TablatureEditorView in a headless window (the test
/// application is the program's App, so the theme brushes the drawing reads are there).
/// </summary>
public class EditorTests : TestBase
{
    private const int BarsCount = 12;
    private const int ColumnsPerBar = 16;
    private const int SectionBar = 5;

    /// <summary>
    /// Twelve bars of four beats of four subdivisions at 240 bpm; bar 5 opens a section. The first
    /// bar holds a ding (right hand) and tonefields 1 to 3, one per beat.
    /// </summary>
    private static TablatureModel Tablature()
    {
        var beats = new List<BeatModel>();
        for (short bar = 0; bar < BarsCount; bar++)
            for (byte beat = 0; beat < 4; beat++)
                beats.Add(new BeatModel { BarIndex = bar, BeatIndex = beat, NumberOfSubdivision = 4 });

        var bars = Enumerable.Range(0, BarsCount).Select(i => new BarModel { NumberOfBeats = 4, Section = i == SectionBar ? "Chorus" : "" }).ToList();

        return new TablatureModel
        {
            Name = "Editor test",
            Artist = "Someone",
            Infos = "",
            Bars = bars,
            TempoVariations = [new TempoVariationModel(0, 0, 240, 240, 0)],
            Tracks =
            [
                new TrackModel
                {
                    Name = "D Kurd 9",
                    Volume = 50,
                    HandpanModel = Kurd9(),
                    Beats = beats,
                    SplitSubdivisions = [],
                    Annotations = [],
                    Notes =
                    [
                        new NoteModel { SubdivisionIndex = 0, NoteIndex = 0, Note = (byte)ENotation.Ding, NuanceLevel = 2 },
                        new NoteModel { SubdivisionIndex = 4, NoteIndex = 1, Note = (byte)ENotation.Tonefield1, NuanceLevel = 2 },
                        new NoteModel { SubdivisionIndex = 8, NoteIndex = 2, Note = (byte)ENotation.Tonefield2, NuanceLevel = 2 },
                        new NoteModel { SubdivisionIndex = 12, NoteIndex = 3, Note = (byte)ENotation.Tonefield3, NuanceLevel = 2 },
                    ],
                },
            ],
        };
    }

    private sealed class OpenEditor
    {
        public required ServiceProvider Services;
        public required TablatureEditorViewModel Editor;
        public required Window Window;
        public required TablatureRenderer Renderer;
        public FlexibleTablatureNode Node => (FlexibleTablatureNode)Renderer.Node;
    }

    private static async Task<OpenEditor> OpenAsync()
    {
        // Every test runs in a new headless application and dispatcher, so each gets new services
        // (the playback animation's timer belongs to the dispatcher it was made on).
        var services = await DesktopServicesAsync();

        // Every test runs in a new headless application with its own fonts: the note texts and
        // glyphs cached from an earlier test must not be drawn with fonts that are gone.
        TablatureNoteDrawing.ResetCache();
        DrawingHelpers.Initialize();

        var path = Path.Combine(Paths.AppDataFolder, "editor-test.pan");
        var written = await PanFileWriter.WriteToFileAsync(path, Tablature(), PanFile.DefaultAccessToken);
        Assert.True(written.IsSuccess);
        var read = PanFileReader.ReadFromPath(path);
        Assert.True(read.IsSuccess, read.Error);

        var editor = services.GetRequiredService<TablatureEditorViewModel>();
        editor.FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.New,
            AccessToken = PanFile.DefaultAccessToken,
            FileName = "editor-test",
            CanEdit = true,
            CanEditStructure = true,
        };
        Assert.True(await editor.InitializeAsync(read.Value.Content));
        editor.Activate();

        var view = new TablatureEditorView { DataContext = editor };
        var window = new Window { Width = 1600, Height = 900, Content = view };
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var renderer = view.FindControl<TablatureRenderer>("Renderer")!;
        renderer.Focus();
        Dispatcher.UIThread.RunJobs();
        return new OpenEditor { Services = services, Editor = editor, Window = window, Renderer = renderer };
    }

    private static Rect CellInWindow(OpenEditor open, int subdivisionIndex, int noteIndex)
    {
        var system = open.Node.Systems.First(s => s.Columns.Any(c => c.Index == subdivisionIndex));
        var cell = system.GetCellRectFromGlobalIndex(subdivisionIndex, noteIndex);
        var zoom = open.Editor.ZoomLevel;
        var topLeft = open.Renderer.TranslatePoint(new Point(cell.X * zoom, cell.Y * zoom), open.Window)!.Value;
        return new Rect(topLeft, new Size(cell.Width * zoom, cell.Height * zoom));
    }

    private static void Click(OpenEditor open, int subdivisionIndex, int noteIndex, RawInputModifiers modifiers = RawInputModifiers.None)
    {
        var center = CellInWindow(open, subdivisionIndex, noteIndex).Center;
        open.Window.MouseDown(center, MouseButton.Left, modifiers);
        open.Window.MouseUp(center, MouseButton.Left, modifiers);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Lets the dispatcher run, timers included, for the given time.
    /// </summary>
    private static void Wait(int milliseconds)
    {
        using var cts = new CancellationTokenSource(milliseconds);
        Dispatcher.UIThread.MainLoop(cts.Token);
    }

    private static void Press(OpenEditor open, Key key, RawInputModifiers modifiers = RawInputModifiers.None)
    {
        open.Window.KeyPress(key, modifiers);
        open.Window.KeyRelease(key, modifiers);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// The colours drawn inside a cell, away from its edges where the staff lines run.
    /// </summary>
    private static List<Color> CellPixels(OpenEditor open, int subdivisionIndex, int noteIndex)
    {
        Dispatcher.UIThread.RunJobs();
        AvaloniaHeadlessPlatform.ForceRenderTimerTick();
        using var frame = open.Window.CaptureRenderedFrame()!;
        var cell = CellInWindow(open, subdivisionIndex, noteIndex).Deflate(2);

        using var buffer = frame.Lock();
        var bytes = new byte[buffer.RowBytes * buffer.Size.Height];
        System.Runtime.InteropServices.Marshal.Copy(buffer.Address, bytes, 0, bytes.Length);

        var pixels = new List<Color>();
        for (int y = (int)cell.Top; y < (int)cell.Bottom; y++)
        {
            for (int x = (int)cell.Left; x < (int)cell.Right; x++)
            {
                // Bgra8888
                var i = y * buffer.RowBytes + x * 4;
                pixels.Add(Color.FromArgb(bytes[i + 3], bytes[i + 2], bytes[i + 1], bytes[i]));
            }
        }
        return pixels;
    }

    private static bool IsInk(Color c) => c.R < 200 || c.G < 200 || c.B < 200;
    private static bool IsColoured(Color c) => Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 60;

    [AvaloniaFact]
    public async Task TheRendererLaysTheBarsOutInRowsAndDrawsTheNotes()
    {
        var open = await OpenAsync();

        // Rows of whole bars, in order, that together hold every column of the track.
        var systems = open.Node.Systems;
        Assert.True(systems.Count > 1);
        Assert.Equal(BarsCount * ColumnsPerBar, systems.Sum(s => s.Count));
        for (int i = 0; i < systems.Count; i++)
        {
            Assert.True(systems[i].Columns.First().IsBarFirstSubdivision);
            Assert.True(systems[i].Columns.Last().IsBarLastSubdivision);
            if (i > 0)
            {
                Assert.Equal(systems[i - 1].LastBarIndex + 1, systems[i].FirstBarIndex);
                Assert.True(systems[i].Bounds.Top >= systems[i - 1].Bounds.Bottom);
            }
        }

        // The cells with notes have ink, an empty cell has none.
        Assert.Contains(CellPixels(open, 0, 0), IsInk);
        Assert.Contains(CellPixels(open, 4, 1), IsInk);
        Assert.Contains(CellPixels(open, 12, 3), IsInk);
        Assert.DoesNotContain(CellPixels(open, 2, 1), IsInk);

        open.Window.Close();
    }

    [AvaloniaFact]
    public async Task ClicksAndKeysMoveTheSelection()
    {
        var open = await OpenAsync();
        var editor = open.Editor;

        // A click selects the cell under the pointer.
        Click(open, 5, 2);
        Assert.Equal(5, editor.Selection.SelectedSubdivisionIndex);
        Assert.Equal(2, editor.Selection.SelectedNoteIndex);
        Assert.True(editor.Selection.IsSingleCell);

        // A shift-click extends the selection from the selected cell.
        Click(open, 9, 3, RawInputModifiers.Shift);
        Assert.Equal(5, editor.Selection.FromSubdivisionIndex);
        Assert.Equal(9, editor.Selection.ToSubdivisionIndex);
        Assert.Equal(2, editor.Selection.FromNoteIndex);
        Assert.Equal(3, editor.Selection.ToNoteIndex);
        Assert.Equal(9, editor.Selection.SelectedSubdivisionIndex);

        // A drag selects the cells between the press and the release.
        var from = CellInWindow(open, 1, 0).Center;
        var to = CellInWindow(open, 6, 2).Center;
        open.Window.MouseDown(from, MouseButton.Left);
        open.Window.MouseMove(CellInWindow(open, 3, 1).Center);
        open.Window.MouseMove(to);
        open.Window.MouseUp(to, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(1, editor.Selection.FromSubdivisionIndex);
        Assert.Equal(6, editor.Selection.ToSubdivisionIndex);
        Assert.Equal(0, editor.Selection.FromNoteIndex);
        Assert.Equal(2, editor.Selection.ToNoteIndex);
        Assert.False(editor.IsDragging);

        // Arrows move the selected cell; up and down wrap on the four rows.
        Click(open, 5, 2);
        Press(open, Key.Right);
        Assert.Equal(6, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.Left);
        Press(open, Key.Left);
        Assert.Equal(4, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.Down);
        Assert.Equal(3, editor.Selection.SelectedNoteIndex);
        Press(open, Key.Down);
        Assert.Equal(0, editor.Selection.SelectedNoteIndex);
        Press(open, Key.Up);
        Assert.Equal(3, editor.Selection.SelectedNoteIndex);

        // Bar jumps, first and last column, section jump.
        Press(open, Key.Right, RawInputModifiers.Control);
        Assert.Equal(ColumnsPerBar, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.Left, RawInputModifiers.Control);
        Assert.Equal(0, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.End);
        Assert.Equal(BarsCount * ColumnsPerBar - 1, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.Home);
        Assert.Equal(0, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.PageDown);
        Assert.Equal(SectionBar * ColumnsPerBar, editor.Selection.SelectedSubdivisionIndex);
        Press(open, Key.PageUp);
        Assert.Equal(SectionBar * ColumnsPerBar, editor.Selection.SelectedSubdivisionIndex);

        // Shift extends the selection column by column, Shift and Ctrl to the end of the bar.
        Press(open, Key.Right, RawInputModifiers.Shift);
        Assert.Equal(SectionBar * ColumnsPerBar, editor.Selection.FromSubdivisionIndex);
        Assert.Equal(SectionBar * ColumnsPerBar + 1, editor.Selection.ToSubdivisionIndex);
        Press(open, Key.Right, RawInputModifiers.Shift | RawInputModifiers.Control);
        Assert.Equal((SectionBar + 1) * ColumnsPerBar - 1, editor.Selection.ToSubdivisionIndex);

        // The selection is drawn where the selected cell is.
        var selected = open.Renderer.SelectionRects.SelectedCell;
        Assert.True(selected.Width > 0);

        open.Window.Close();
    }

    [AvaloniaFact]
    public async Task PercussiveSoundsShowTheirLabelsInTheCell()
    {
        var open = await OpenAsync();

        // Percussive sounds > Knock and > Fist, as the menu sends them, on two empty cells.
        Click(open, 2, 1);
        open.Editor.Edition.PercussiveSoundCommand.Execute(ENotation.Knock);
        Click(open, 6, 2);
        open.Editor.Edition.PercussiveSoundCommand.Execute(ENotation.Fist);
        Dispatcher.UIThread.RunJobs();

        Assert.Contains(CellPixels(open, 2, 1), IsInk);
        Assert.Contains(CellPixels(open, 6, 2), IsInk);

        open.Window.Close();
    }

    [AvaloniaFact]
    public async Task ZoomChangesTheLayout()
    {
        var open = await OpenAsync();
        var rowsAtOne = open.Node.Systems.Count;
        var columnsAtOne = open.Node.Systems[0].Count;
        var heightAtOne = open.Renderer.DesiredSize.Height;

        for (int i = 0; i < 10; i++)
            open.Editor.ZoomInCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(2.0, open.Editor.ZoomLevel);
        Assert.True(open.Node.Systems.Count > rowsAtOne);
        Assert.True(open.Node.Systems[0].Count < columnsAtOne);
        Assert.True(open.Renderer.DesiredSize.Height > heightAtOne);

        open.Editor.ZoomOutCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(1.9, open.Editor.ZoomLevel);

        open.Window.Close();
    }

    /// <summary>
    /// As the colour radio buttons of the display settings do: one flag on, the others off.
    /// </summary>
    private static void SetBlackNotes(EditorSettingsViewModel settings, bool black)
    {
        settings.Color_Custom = false;
        settings.Color_Default = !black;
        settings.Color_Black = black;
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task DisplaySettingsChangeTheDrawing()
    {
        var open = await OpenAsync();
        var settings = open.Services.GetRequiredService<EditorSettingsViewModel>();
        settings.ShowNoteNames = false;
        SetBlackNotes(settings, false);
        Dispatcher.UIThread.RunJobs();

        // Hand colours: the note is drawn in colour.
        var numbered = CellPixels(open, 4, 1);
        Assert.Contains(numbered, IsColoured);

        // Note names instead of numbers: other ink.
        settings.ShowNoteNames = true;
        var named = CellPixels(open, 4, 1);
        Assert.Contains(named, IsInk);
        Assert.NotEqual(numbered.Select(IsInk), named.Select(IsInk));

        // Black notes: ink without colour.
        SetBlackNotes(settings, true);
        var black = CellPixels(open, 4, 1);
        Assert.Contains(black, IsInk);
        Assert.DoesNotContain(black, IsColoured);

        SetBlackNotes(settings, false);
        settings.ShowNoteNames = false;
        open.Window.Close();
    }

    [AvaloniaFact]
    public async Task PlayMovesTheCursorThroughTheNotesAndStopReturnsIt()
    {
        var open = await OpenAsync();
        var editor = open.Editor;
        Click(open, 0, 1);

        editor.Playback.TogglePlaybackCommand.Execute(null);
        Assert.True(editor.IsPlaying);

        // The cursor moves forward through the columns, row after row, as the time passes.
        var positions = new List<Rect>();
        var lit = new HashSet<EHandpanPart>();
        var until = DateTime.UtcNow.AddSeconds(1.6);
        while (DateTime.UtcNow < until)
        {
            Wait(20);
            if (open.Renderer.CursorRect is Rect cursor && (positions.Count == 0 || positions[^1] != cursor))
                positions.Add(cursor);
            // The handpan picture lights the notes as they are played.
            lit.UnionWith(editor.SelectedTrack!.Instrument.Notes.Where(n => n.IsPlayed != null).Select(n => n.HandpanPart));
        }
        Assert.True(lit.Count > 1);

        Assert.True(positions.Count > 3);
        for (int i = 1; i < positions.Count; i++)
        {
            var previous = positions[i - 1];
            var current = positions[i];
            Assert.True(current.Top > previous.Top || (current.Top == previous.Top && current.X > previous.X));
        }

        // At 240 bpm a bar lasts one second: after 1.6 s the cursor is past the notes of bar 0.
        var lastNoteColumn = open.Node.Systems[0].GetRect_Global(12, 12, 0, 3);
        Assert.True(positions[^1].Top > lastNoteColumn.Top || positions[^1].X > lastNoteColumn.Right);

        // Stop: the cursor goes, the selection shows again where the playback stopped.
        editor.Playback.TogglePlaybackCommand.Execute(null);
        var stopUntil = DateTime.UtcNow.AddSeconds(1);
        while (DateTime.UtcNow < stopUntil && (editor.IsPlaying || open.Renderer.CursorRect != null))
            Wait(20);
        Assert.False(editor.IsPlaying);
        Assert.Null(open.Renderer.CursorRect);
        Assert.True(editor.ShowSelection);
        Assert.True(editor.Selection.SelectedSubdivisionIndex > 12);

        open.Window.Close();
    }
}
