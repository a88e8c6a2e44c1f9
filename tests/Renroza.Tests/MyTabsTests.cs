/*
 * Exercises My Tabs on a local database that DatabaseUpdater brings up to date for each engine. A
 * SyncEngine is built without an API client, and its folder, file, move, trash, restore,
 * permanent-delete and search calls are checked through counts and name lists after each step. The
 * trash and file-explorer view models read from the same engine and are reloaded to see its
 * changes. The tab builder, toast manager and always-yes dialogs are internal so other tests can
 * reuse them.
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.Notification;
using Renroza.ViewModels;

namespace Renroza.Tests;

// My Tabs on a temporary database, through SyncEngine and the view models. Nobody is signed in,
// so the rows belong to the empty user id and nothing is pushed.
public class MyTabsTests : TestBase
{
    /// <summary>
    /// A minimal tab with one 4-beat bar and one empty track on a "D Kurd 9" handpan. Only the name
    /// differs between calls.
    /// </summary>
    internal static PanFile Tab(string name) => new()
    {
        Content = new TablatureModel
        {
            Name = name,
            Artist = "",
            Infos = "",
            Bars = [new BarModel { NumberOfBeats = 4 }],
            TempoVariations = [],
            Tracks = [new TrackModel { Name = "Track", Beats = [], SplitSubdivisions = [], Notes = [], Annotations = [], HandpanModel = new TrackHandpan { Name = "D Kurd 9" } }],
        }
    };

    /// <summary>
    /// Both toast factories return null, and the bus has no API client. Tests read the Toasts list
    /// instead of showing anything.
    /// </summary>
    internal static ToastManager Toasts() => new(_ => null!, _ => null!, new NotificationBus(null!));

    /// <summary>
    /// Every dialog and every delete confirmation answers yes, so actions gated on confirmation go
    /// ahead.
    /// </summary>
    internal class YesDialogs : IDialogManager
    {
        public Task<bool> ShowAsync(DialogViewModel viewModel) => Task.FromResult(true);
        public void Show(DialogViewModel viewModel, bool showOverlay = false) { }
        public void Close(DialogViewModel viewModel) { }
        public Task ShowMessageAsync(string title, string message, double width = 500) => Task.CompletedTask;
        public Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null!) => Task.FromResult(true);
    }

    /// <summary>
    /// The database is updated before the engine is built. The engine gets no API client and a
    /// UserManager built from nulls.
    /// </summary>
    private static async Task<SyncEngine> NewEngineAsync()
    {
        await new DatabaseUpdater().UpdateAsync();
        return new SyncEngine(new SasClient(), null!, new UserManager(null!, null!, null!, null!, null!), new KeyValueStore());
    }

    private static async Task AssertCountsAsync(SyncEngine sync, int files, int trashed)
    {
        // Both counts are compared as one tuple, so a failure shows the two together.
        TabsCount count = await sync.GetTabsCountAsync();
        Assert.Equal((files, trashed), (count.NonDeleted, count.Deleted));
    }

    /// <summary>
    /// Empty search text matches every name. The names are sorted so the assertions do not depend
    /// on listing order.
    /// </summary>
    private static async Task<List<string>> NamesInAsync(SyncEngine sync, string? folderId) =>
        (await sync.GetNonDeletedFilesAsync("", true, folderId)).Select(f => f.Name!).Order().ToList();

    [Fact]
    public async Task FoldersFilesAndTrash_ListsAndCountsFollowEachStep()
    {
        SyncEngine sync = await NewEngineAsync();

        // A folder with two tablatures, and one file outside it.
        ClientUserFolder folder = (await sync.CreateFolderAsync("Songs"))!;
        ClientUserFile a = (await sync.SaveNewFileAsync(Tab("A"), "A", folder.Id))!;
        ClientUserFile b = (await sync.SaveNewFileAsync(Tab("B"), "B", folder.Id))!;
        ClientUserFile outside = (await sync.SaveNewFileAsync(Tab("Outside"), "Outside", null))!;
        Assert.Equal(new[] { "A", "B" }, await NamesInAsync(sync, folder.Id));

        // Renamed and pinned, as the side list shows it; the first entry counts every file.
        Assert.True(await sync.RenameFolderAsync(folder.Id, "Favourites"));
        Assert.True(await sync.PinFolderAsync(folder.Id, true));
        List<FolderViewModel> folders = await sync.GetFolderViewModels(FolderSortOption.Name_AZ, addDefaultFolder: true);
        // The folder holds 2 files and 1 file is outside it, so the first entry counts 3.
        Assert.Equal(3, folders[0].TablaturesCount);
        FolderViewModel shown = folders.Single(f => f.Id == folder.Id);
        Assert.Equal(("Favourites", true, 2), (shown.Name, shown.IsPinned, shown.TablaturesCount));

        // Duplicated: a new folder with copies of both files.
        ClientUserFolder copy = Assert.Single((await sync.DuplicateFoldersAsync([folder.Id]))!);
        Assert.Equal(2, copy.FileCount);
        Assert.Equal(new[] { "A", "B" }, await NamesInAsync(sync, copy.Id));
        // The 3 originals plus the 2 copies give 5 files, with none in the trash.
        await AssertCountsAsync(sync, 5, 0);

        // A file moved to the other folder.
        Assert.True(await sync.MoveFilesAsync([a.Id], copy.Id));
        Assert.Equal(new[] { "B" }, await NamesInAsync(sync, folder.Id));
        // The original A joins the copies of A and B, so the copy folder lists "A" twice.
        Assert.Equal(new[] { "A", "A", "B" }, await NamesInAsync(sync, copy.Id));

        // Trashed, then restored.
        Assert.True(await sync.MoveFilesToTrashAsync([b.Id]));
        // Trashing B moves it from the files count to the trash count. Restoring it reverses the
        // move.
        await AssertCountsAsync(sync, 4, 1);
        Assert.True(await sync.RestoreAsync([b.Id]));
        await AssertCountsAsync(sync, 5, 0);

        // The trash page: one file deleted definitively, then the rest with the emptied trash.
        Assert.True(await sync.MoveFilesToTrashAsync([a.Id, b.Id]));
        var trash = new TrashViewModel(sync, new ApplicationSettings(), Toasts(), new YesDialogs());
        // The view model's items are loaded by InitializeAsync, so it is called again after each
        // engine change.
        await trash.InitializeAsync();
        Assert.Equal(new[] { "A", "B" }, trash.Items.Select(i => i.Name).Order().ToList());
        Assert.True(await sync.DeleteDefinitivelyAsync([a.Id]));
        await trash.InitializeAsync();
        Assert.Equal("B", Assert.Single(trash.Items).Name);
        // The permanently deleted A no longer counts in either total, leaving 3 files and only B
        // in the trash.
        await AssertCountsAsync(sync, 3, 1);
        Assert.True(await sync.EmptyTrashAsync());
        await trash.InitializeAsync();
        Assert.Empty(trash.Items);
        await AssertCountsAsync(sync, 3, 0);

        // The files outside the trash are untouched.
        List<ClientUserFile> left = await sync.GetNonDeletedFilesAsync("", false, null);
        // What remains are the two copies and "Outside".
        Assert.Equal(new[] { "A", "B", "Outside" }, left.Select(f => f.Name!).Order().ToList());
        Assert.All(left, f => Assert.Null(f.PermanentlyDeletedAtUtc));
        // Each remaining file still has its .pan file at its user's path.
        Assert.All(left, f => Assert.True(File.Exists(Paths.UserTablatureFilePath(f.UserId, f.Id))));
        Assert.Contains(left, f => f.Id == outside.Id);
    }

    [Fact]
    public async Task Search_IgnoresCase_InTheListAndTheTrash()
    {
        SyncEngine sync = await NewEngineAsync();
        ClientUserFile alpha = (await sync.SaveNewFileAsync(Tab("Alpha Song"), "Alpha Song", null))!;
        await sync.SaveNewFileAsync(Tab("Beta"), "Beta", null);

        // The lower-case "alpha" finds "Alpha Song" among the files, and the upper-case "ALPHA"
        // finds it in the trash.
        Assert.Equal("Alpha Song", Assert.Single(await sync.GetNonDeletedFilesAsync("alpha", false, null)).Name);
        Assert.True(await sync.MoveFilesToTrashAsync([alpha.Id]));
        Assert.Equal("Alpha Song", Assert.Single(await sync.GetDeletedFilesAsync("ALPHA")).Name);
    }

    [Fact]
    public async Task Rename_ARefusedName_IsRefusedWithItsMessage()
    {
        SyncEngine sync = await NewEngineAsync();
        await sync.SaveNewFileAsync(Tab("Song"), "Song", null);
        ToastManager toasts = Toasts();
        var explorer = new FileExplorerViewModel(sync, null!, null!, toasts, new DummyOpenFileService(),
            new ApplicationSettings(), new YesDialogs(), null!);
        // A null folder lists the files outside any folder, here the one "Song".
        await explorer.SetFolderAsync(null);
        LocalFileViewModel row = Assert.Single(explorer.Items);

        // A file needs a name: the rename is refused, the toast says so, the name stays.
        Assert.False(await explorer.CanRenameFileAsync(row.Id, null!));
        Assert.Equal(MyTabs.FileExplorer_Error_Rename, Assert.Single(toasts.Toasts).Message);
        Assert.Equal("Song", Assert.Single(await sync.GetNonDeletedFilesAsync("", false, null)).Name);

        // A non-empty name is accepted and stored.
        Assert.True(await explorer.CanRenameFileAsync(row.Id, "Renamed"));
        Assert.Equal("Renamed", Assert.Single(await sync.GetNonDeletedFilesAsync("", false, null)).Name);
    }
}
