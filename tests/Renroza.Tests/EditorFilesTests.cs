/*
 * Builds editors whose file module is wired to recording dialogs and a fresh autosave service,
 * then follows each file operation to disk and reads the result back. Saves must appear in the
 * sync engine's file list, and the stored .pan must match the editor's model. Autosave copies are
 * checked as files in AutoSaveService.Folder and recovered through a second service. The exports
 * are reopened as a PDF, as WAV bytes or as a .pan. Comparisons go through the Json helper, so
 * null and empty text count alike, and EditAsync supplies the unsaved change that autosave needs
 * before it writes a copy.
 */
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;
using Renroza.Core;
using Renroza.PDF;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.FileSync;
using Renroza.Services.Notification;
using Renroza.ViewModels;
using UglyToad.PdfPig;

namespace Renroza.Tests;

/// <summary>
/// The editor's files through the program's classes: save into My Tabs and save as, the autosave
/// and its recovery at the next start, the PDF, audio and .pan exports. The editor comes from the
/// program's services; its file module answers its dialogs with OK (needs the app referenced, its
/// internals visible, and PdfPig 0.1.16 to read the PDF back).
/// </summary>
public class EditorFilesTests : TestBase
{
    /// <summary>
    /// Answers every ShowAsync with true and records the dialog, so tests can check which dialog a
    /// save or a recovery opened. Delete confirmations also return true, and the remaining calls do
    /// nothing.
    /// </summary>
    private class YesDialogs : IDialogManager
    {
        public readonly List<DialogViewModel> Shown = new();
        public Task<bool> ShowAsync(DialogViewModel viewModel) { Shown.Add(viewModel); return Task.FromResult(true); }
        public void Show(DialogViewModel viewModel, bool showOverlay = false) { }
        public void Close(DialogViewModel viewModel) { }
        public Task ShowMessageAsync(string title, string message, double width = 500) => Task.CompletedTask;
        public Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null!) => Task.FromResult(true);
    }

    /// <summary>
    /// Bundles what a test needs to reach later. Sync is resolved from the provider on each read
    /// rather than stored.
    /// </summary>
    private sealed class Open
    {
        public required ServiceProvider Services;
        public required TablatureEditorViewModel Editor;
        public required YesDialogs Dialogs;
        public required AutoSaveService AutoSave;
        public SyncEngine Sync => Services.GetRequiredService<SyncEngine>();
    }

    /// <summary>
    /// The content holds a single Ding in column 0, lane 0, at nuance 2 and a steady 120 bpm, so
    /// even an unedited tablature is not empty. The bars argument sets its length for the PDF and
    /// audio tests.
    /// </summary>
    private static TablatureModel Content(string name, int bars)
    {
        return new TablatureModel
        {
            Name = name, Artist = "Someone", Infos = "",
            Bars = [.. Enumerable.Range(0, bars).Select(_ => new BarModel { NumberOfBeats = 4 })],
            TempoVariations = [new TempoVariationModel(0, 0, 120, 120, 0)],
            Tracks =
            [
                new TrackModel
                {
                    Name = "D Kurd 9", Volume = 50, HandpanModel = Kurd9(), SplitSubdivisions = [], Annotations = [],
                    Beats = [.. Enumerable.Range(0, bars * 4).Select(i => new BeatModel { BarIndex = (short)(i / 4), BeatIndex = (byte)(i % 4), NumberOfSubdivision = 4 })],
                    Notes = [new NoteModel { SubdivisionIndex = 0, NoteIndex = 0, Note = (byte)ENotation.Ding, NuanceLevel = 2 }],
                },
            ],
        };
    }

    private static async Task<Open> OpenAsync(string name = "Song", int bars = 8)
    {
        var services = await DesktopServicesAsync();

        // The file module is built by hand around YesDialogs and a new AutoSaveService. Init then
        // links it back to the editor before FileInfo and the content are set.
        var dialogs = new YesDialogs();
        var autoSave = new AutoSaveService(dialogs);
        var editor = services.GetRequiredService<TablatureEditorViewModel>();
        editor.File = new EditorModule_File(dialogs, services.GetRequiredService<IEncodingService>(), services.GetRequiredService<SyncEngine>(),
            services.GetRequiredService<IUserCourseSyncService>(), services.GetRequiredService<ToastManager>(), autoSave);
        editor.File.Init(editor);
        editor.FileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.New, AccessToken = PanFile.DefaultAccessToken, FileName = name,
            CanEdit = true, CanEditStructure = true,
        };
        Assert.True(await editor.InitializeAsync(Content(name, bars)));
        editor.Activate();
        return new Open { Services = services, Editor = editor, Dialogs = dialogs, AutoSave = autoSave };
    }

    /// <summary>
    /// The content as JSON; a .pan file keeps an absent text as an empty one.
    /// </summary>
    private static string Json(IPanFileContent content) =>
        JsonSerializer.Serialize(content, content.GetType(), new JsonSerializerOptions { IncludeFields = true }).Replace("\":null", "\":\"\"");

    /// <summary>
    /// Lists the files the sync engine reports as not deleted. Counting them before and after a
    /// save shows whether a file was added.
    /// </summary>
    private static async Task<List<ClientUserFile>> FilesAsync(Open open) => await open.Sync.GetNonDeletedFilesAsync("", false, null!);

    private static PanFile ReadStored(ClientUserFile file)
    {
        // The stored file is found by the path built from the file's user id and file id, not
        // through the editor, so the assertion checks what reached disk. A failed read reports its
        // error.
        var read = PanFileReader.ReadFromPath(Paths.UserTablatureFilePath(file.UserId, file.Id));
        Assert.True(read.IsSuccess, read.Error);
        return read.Value;
    }

    private static async Task EditAsync(Open open)
    {
        // Writes Tonefield1 at column 4, lane 1, which the starting content leaves empty, giving
        // the editor a change to save.
        var track = open.Editor.Tablature.Tracks[0];
        open.Editor.SelectInCurrentTrack(4, 1);
        await open.Editor.Edition.WriteNoteAsync(track.Instrument!.Notes.First(n => n.HandpanPart == EHandpanPart.Tonefield1));
    }

    [AvaloniaFact]
    public async Task SaveNewTablature_IntoMyTabs_OpensAgainEqual()
    {
        var open = await OpenAsync("Saved song");
        var before = (await FilesAsync(open)).Count;
        await EditAsync(open);

        // Saving a new file opens the SaveNewFileViewModel dialog as the only dialog, and
        // YesDialogs accepts it. Afterwards the file counts as local, with nothing left to save.
        Assert.True(await open.Editor.File.SaveCoreAsync(notify: false));
        Assert.IsType<SaveNewFileViewModel>(Assert.Single(open.Dialogs.Shown).Content);
        Assert.True(open.Editor.FileInfo.IsLocalFile());
        Assert.False(open.Editor.FileInfo.HasChangesToSave);

        // The saved file is picked by the editor's RelevantId, and its stored content must match
        // the editor's model, edit included.
        var file = Assert.Single(await FilesAsync(open), f => f.Id == open.Editor.FileInfo.RelevantId);
        Assert.Equal(before + 1, (await FilesAsync(open)).Count);
        var stored = ReadStored(file);
        Assert.Equal(Json(open.Editor.Tablature.ToModel()), Json(stored.Content));

        // Opened again in another editor: the same tablature.
        var again = await OpenAsync();
        // A second editor loads the stored content and must produce the same model as the first.
        Assert.True(await again.Editor.InitializeAsync(stored.Content));
        Assert.Equal(Json(open.Editor.Tablature.ToModel()), Json(again.Editor.Tablature.ToModel()));
    }

    [AvaloniaFact]
    public async Task SaveAs_MakesASecondFile()
    {
        var open = await OpenAsync("Original");
        Assert.True(await open.Editor.File.SaveCoreAsync(notify: false));
        var firstId = open.Editor.FileInfo.RelevantId;
        var count = (await FilesAsync(open)).Count;

        // The command is cast to AsyncCommand so that ExecuteAsync can be awaited and the file
        // list read only after it ends.
        await ((AsyncCommand)open.Editor.File.SaveAsCommand).ExecuteAsync(null);

        // Save as adds a file and moves the editor to the new id, while the first file stays
        // listed.
        Assert.Equal(count + 1, (await FilesAsync(open)).Count);
        Assert.NotEqual(firstId, open.Editor.FileInfo.RelevantId);
        Assert.Contains(await FilesAsync(open), f => f.Id == firstId);
    }

    [AvaloniaFact]
    public async Task Autosave_AfterAnEdit_IsOfferedAtTheNextStart_AndRestoresThatContent()
    {
        var open = await OpenAsync("Unsaved song");

        // Nothing to keep before an edit.
        await open.AutoSave.SaveAsync();
        // The autosave copy is named after FileInfo.Id inside AutoSaveService.Folder. With no edit
        // yet, SaveAsync writes none.
        var copy = Path.Combine(AutoSaveService.Folder, open.Editor.FileInfo.Id + ".pan");
        Assert.False(File.Exists(copy));

        await EditAsync(open);
        await open.AutoSave.SaveAsync();
        Assert.True(File.Exists(copy));

        // The next start (the former session did not shut down in order).
        var dialogs = new YesDialogs();
        // A second AutoSaveService over the same folder stands for the next start and finds the
        // copy left by the first. Its dialog text lists the file on a line starting with a dash.
        var nextStart = new AutoSaveService(dialogs);
        var report = await nextStart.GetRecoverableAsync();
        Assert.Equal("Unsaved song", Assert.Single(report.Items).FileName);
        Assert.Contains("- Unsaved song", new AutoSaveDialog(report).Restored);

        var restored = new List<(PanFile File, AutoSaveItem Item)>();
        // RecoverAsync shows the AutoSaveDialog, which is answered yes, and hands each copy to the
        // callback, which here only collects it. The restored content must equal the edited model
        // and reopen with changes still to save.
        Assert.True(await nextStart.RecoverAsync((file, item) => { restored.Add((file, item)); return Task.CompletedTask; }));
        Assert.IsType<AutoSaveDialog>(Assert.Single(dialogs.Shown).Content);
        var (panFile, restoredItem) = Assert.Single(restored);
        Assert.Equal(Json(open.Editor.Tablature.ToModel()), Json(panFile.Content));
        Assert.True(restoredItem.ToFileInfo(panFile.AccessToken).HasChangesToSave);

        // Offered once only.
        Assert.Empty((await nextStart.GetRecoverableAsync()).Items);
        // Recovery removes the copy, so a second query finds nothing to offer.
        Assert.False(File.Exists(copy));
    }

    [AvaloniaFact]
    public async Task Autosave_OfASavedFile_IsDropped_AndAnOrderlyShutdownKeepsNone()
    {
        var open = await OpenAsync("Kept");
        await EditAsync(open);
        await open.AutoSave.SaveAsync();
        var copy = Path.Combine(AutoSaveService.Folder, open.Editor.FileInfo.Id + ".pan");
        Assert.True(File.Exists(copy));

        // The save drops the copy at once, not at the next pass.
        Assert.True(await open.Editor.File.SaveCoreAsync(notify: false));
        // The removal is awaited by polling with WaitUntilAsync rather than checked once.
        await WaitUntilAsync(() => !File.Exists(copy));

        // Changed again, then the app shuts down in order.
        open.Editor.MarkDirty();
        // MarkDirty gives a change without any edit, so SaveAsync writes the copy again.
        // ClearAsync, standing for the orderly shutdown, removes it, and a fresh service then
        // finds no items.
        await open.AutoSave.SaveAsync();
        Assert.True(File.Exists(copy));
        await open.AutoSave.ClearAsync();
        Assert.Empty((await new AutoSaveService(new YesDialogs()).GetRecoverableAsync()).Items);
    }

    [AvaloniaFact]
    public async Task PdfExport_PagesAndTitleFollowTheTablature()
    {
        async Task<(int Pages, string FirstPageText, int ExpectedPages)> ExportAsync(int bars)
        {
            // Each call opens its own editor with the given number of bars. The PDF goes under the
            // app data folder and is named by bar count, so the two runs write separate files.
            var open = await OpenAsync("Nocturne", bars);
            var path = Path.Combine(Paths.AppDataFolder, $"export-{bars}.pdf");
            using var renderer = new PDFRenderer();
            var content = new ExportPdfViewModel(open.Editor.Tablature, renderer);
            Assert.False(content.HasError());
            // Only the tracks ticked for export go to the renderer, and the expected page count
            // comes from the first of them.
            var tracks = content.Tracks.Where(t => t.Export).Select(t => t.Track).ToList();
            renderer.WritePdfToFile(tracks, content.GetSettings(), path);

            // The tuple is built before the using declarations dispose the document and the
            // renderer at the end of the local function. PdfPig numbers pages from 1.
            using var pdf = PdfDocument.Open(path);
            // A presentation page, then the pages of the track.
            return (pdf.NumberOfPages, pdf.GetPage(1).Text, 1 + tracks[0].PagesCount);
        }

        // With 8 bars the page count must match the computed one and the first page must carry the
        // title. With 120 bars the count must also match and exceed the 8-bar count.
        var small = await ExportAsync(8);
        Assert.Equal(small.ExpectedPages, small.Pages);
        Assert.Contains("Nocturne", small.FirstPageText);

        var large = await ExportAsync(120);
        Assert.Equal(large.ExpectedPages, large.Pages);
        Assert.True(large.Pages > small.Pages);
    }

    [AvaloniaFact]
    public async Task PdfExport_WithNoTrackTicked_IsRefused()
    {
        var open = await OpenAsync();
        using var renderer = new PDFRenderer();
        var content = new ExportPdfViewModel(open.Editor.Tablature, renderer);
        // Unticking the only track leaves nothing to render, which must raise an error with a
        // non-empty message.
        content.Tracks[0].Export = false;
        Assert.True(content.HasError());
        Assert.False(string.IsNullOrEmpty(content.GenericErrorMessage));
    }

    [AvaloniaFact]
    public async Task AudioExport_WritesAWavOfTheTablaturesDuration()
    {
        var open = await OpenAsync("Audio", 8);
        var tablature = open.Editor.Tablature;
        // With showSelectionChoice, the page defaults to the full tablature, and the
        // selection-only flag passed to Encode is the negation of that choice.
        var content = new ExportAsPageViewModel(tablature, open.Editor.Selection, showSelectionChoice: true);
        Assert.True(content.ExportFullTablature);
        Assert.False(content.HasError());

        var path = Path.Combine(Paths.AppDataFolder, "export.wav");
        open.Services.GetRequiredService<IEncodingService>().Encode(tablature, open.Editor.Selection, content.GetTracksToExport(),
            content.AddMetronomeTrack, EncodingFormat.Wav, !content.ExportFullTablature, path);

        var bytes = File.ReadAllBytes(path);
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
        // In the canonical 44-byte WAV header the data chunk size sits at offset 40 and the byte
        // rate at offset 28, so their ratio is the length in seconds. For example, at 176400 bytes
        // a second, 2822400 data bytes make 16 s.
        double seconds = (double)BitConverter.ToInt32(bytes, 40) / BitConverter.ToInt32(bytes, 28);
        // Eight bars of four beats at 120 bpm.
        Assert.Equal(16, tablature.GetDuration(), 3);
        // The WAV length must match GetDuration to two decimals: 32 beats at 120 bpm are half a
        // second each, giving 16 s.
        Assert.Equal(tablature.GetDuration(), seconds, 2);

        // Without a track nor the metronome there is nothing to export.
        content.TrackItems[0].Export = false;
        Assert.True(content.HasError());
    }

    [AvaloniaFact]
    public async Task PanExport_ReadsBackEqual()
    {
        var open = await OpenAsync("Exported");
        await EditAsync(open);
        // GetPanFileAsync returns the content, including the edit, along with its access token.
        // The file is written with both and read back from the same path.
        var panFile = await open.Editor.GetPanFileAsync();
        var path = Path.Combine(Paths.AppDataFolder, "exported.pan");

        var written = await PanFileWriter.WriteToFileAsync(path, panFile.Content, panFile.AccessToken);
        Assert.True(written.IsSuccess);

        var read = PanFileReader.ReadFromPath(path);
        Assert.True(read.IsSuccess, read.Error);
        Assert.Equal(Json(panFile.Content), Json(read.Value.Content));
    }
}
