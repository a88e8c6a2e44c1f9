/*
 * Tests that two clients of one account see each other's changes to files, folders, handpans and
 * courses through a server started in this process. SignInAsync gives each client its own data
 * folder and database, an ApiClient whose header handler reads the client's UserManager, and sync
 * services that share one KeyValueStore. OnAsync selects the client's folder in the process-wide
 * Paths, runs a step, runs each sync once and then stops them. Steps of A and B must therefore go
 * through OnAsync one at a time, so each client works only in its own folder.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Renroza.ApiServer;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Core.Services;
using Renroza.Core.Sync;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.Handpan;
using Renroza.Services.User;
using Renroza.ViewModels;

namespace Renroza.Tests;

// Two clients of one user (each with its own data folder and database) against the stand-in
// server. Paths is process-wide, so each step of a client runs with its folder selected; its syncs
// run on demand and are stopped after the step (no background loop runs meanwhile).
public class SyncTests : TestBase, IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync, so each test gets its own server, address and account.
    /// </summary>
    private WebApplication _server = null!;
    private string _address = "";
    /// <summary>
    /// A new address for each test instance keeps the accounts of different tests from colliding.
    /// </summary>
    private readonly string _email = Guid.NewGuid().ToString("N") + "@example.test";
    private const string Password = "Password-1234";

    public async Task InitializeAsync()
    {
        (_server, _address) = await ApiServer.Program.StartAsync();
        // The account is created directly in the server's Accounts, so clients only log in and
        // never go through sign-up.
        _server.Services.GetRequiredService<Accounts>().Create(new SignUpRequest
        {
            Email = _email,
            Username = "user" + Guid.NewGuid().ToString("N")[..8],
            Password = Password
        });
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// One device of the user. Its services read and write under Folder, so Paths.AppDataFolder
    /// must point at Folder whenever they are used.
    /// </summary>
    private class Client
    {
        public string Folder = "";
        public UserManager User = null!;
        public SyncEngine Files = null!;
        public UserCourseSyncService Courses = null!;
        public HandpanStore Handpans = null!;
    }

    private async Task<Client> SignInAsync()
    {
        var client = new Client { Folder = NewDataFolder() };
        await new DatabaseUpdater().UpdateAsync();

        UserManager user = null!;
        // The handler reads `user` through a lambda, so it picks up the UserManager assigned
        // below. The ApiClient has to exist before that UserManager can be built.
        var api = new ApiClient(_address + "/", new ApiHeaderHandler(() => user, new ApplicationSettings())
        {
            InnerHandler = new HttpClientHandler()
        });
        var kv = new KeyValueStore();

        // The session's own start-up syncs run with a user that never signs in, so they do nothing;
        // the test drives the client's syncs itself.
        var idle = new UserManager(null!, null!, null!, null!, null!);
        // The coordinator gets its own sync services bound to the idle manager. The client's
        // Files, Courses and Handpans below are separate instances, driven only by OnAsync.
        var coordinator = new SessionLifetimeCoordinator(idle, null!,
            new SyncEngine(new SasClient(), api, idle, kv), new UserCourseSyncService(new SasClient(), api, idle, kv), new HandpanStore(api, idle, kv));
        // The coordinator is handed over as a factory that returns the instance built above.
        user = new UserManager(api, new KeyValueSessionTokenStore(kv), new KeyValueUserStore(kv), MyTabsTests.Toasts(), () => coordinator);

        client.User = user;
        client.Files = new SyncEngine(new SasClient(), api, user, kv);
        client.Courses = new UserCourseSyncService(new SasClient(), api, user, kv);
        client.Handpans = new HandpanStore(api, user, kv);
        // Login comes before any sync, which needs a signed-in user for its calls.
        Assert.True(await user.LoginAsync(_email, Password));
        return client;
    }

    /// <summary>
    /// Runs a step of one client in its folder, then syncs it and stops its syncs.
    /// </summary>
    private static async Task OnAsync(Client client, Func<Task>? step = null)
    {
        // The folder is selected first, so the step and the syncs both use this client's database
        // and files.
        Paths.AppDataFolder = client.Folder;
        if (step != null) await step();
        await client.Files.SyncNowAsync(20);
        await client.Courses.SyncNowAsync(20);
        await client.Handpans.SyncNowAsync(20);
        // All three syncs are stopped together, so none of them keeps running into the next
        // client's step, which uses another folder.
        await Task.WhenAll(client.Files.StopAllSyncAsync(), client.Courses.StopAllSyncAsync(), client.Handpans.StopAllSyncAsync());
    }

    /// <summary>
    /// Gives null when the opened content is not a TablatureModel.
    /// </summary>
    private static string? TabName(Client client, string fileId) =>
        (client.Files.OpenFile(fileId).Value.Content as TablatureModel)?.Name;

    [Fact]
    public async Task SavedOnA_AppearsOnB_WithRenameMoveAndTrash()
    {
        Client a = await SignInAsync();
        Client b = await SignInAsync();
        ClientUserFile file = null!;
        ClientUserFolder folder = null!;

        await OnAsync(a, async () =>
        {
            folder = (await a.Files.CreateFolderAsync("Rock"))!;
            // The file is saved at the root (null folder) and moved into the folder later.
            file = (await a.Files.SaveNewFileAsync(MyTabsTests.Tab("Song"), "Song", null))!;
        });
        // The hash is taken after OnAsync, while Paths still points at A's folder. Comparing it
        // with B's copy shows the bytes arrived unchanged.
        string shaOnA = CryptographyService.ComputeSHA256FromFile(Paths.UserTablatureFilePath(a.User.UserId, file.Id));

        await OnAsync(b);
        ClientUserFile onB = Assert.Single(await b.Files.GetNonDeletedFilesAsync("", false, null));
        Assert.Equal(("Song", file.Id), (onB.Name, onB.Id));
        Assert.Equal(shaOnA, CryptographyService.ComputeSHA256FromFile(Paths.UserTablatureFilePath(b.User.UserId, file.Id)));
        Assert.Equal("Song", TabName(b, file.Id));

        await OnAsync(a, async () =>
        {
            Assert.True(await a.Files.RenameFileAsync(file.Id, "Song (live)"));
            // A rename not pushed yet keeps the local data from being cleared.
            Assert.False(await a.Files.ClearDataIfNothingToPushAsync(a.User.UserId));
            // Rename and move are synced in the same pass, so B sees both at once.
            Assert.True(await a.Files.MoveFilesAsync([file.Id], folder.Id));
        });
        await OnAsync(b);
        onB = Assert.Single(await b.Files.GetNonDeletedFilesAsync("", false, null));
        Assert.Equal(("Song (live)", folder.Id), (onB.Name, onB.FolderId));
        Assert.Equal("Rock", Assert.Single(await b.Files.GetNonDeletedFoldersAsync()).Name);

        // The trashed file reaches B in the deleted list; it is not removed there.
        await OnAsync(a, async () => Assert.True(await a.Files.MoveFilesToTrashAsync([file.Id])));
        await OnAsync(b);
        Assert.Empty(await b.Files.GetNonDeletedFilesAsync("", false, null));
        Assert.Equal(file.Id, Assert.Single(await b.Files.GetDeletedFilesAsync("")).Id);
    }

    [Theory]
    [InlineData(SyncConflictDecision.KeepLocal)]
    [InlineData(SyncConflictDecision.KeepRemote)]
    [InlineData(SyncConflictDecision.KeepBoth)]
    public async Task BothEditTheSameFile_EachDecisionGivesWhatItSays(SyncConflictDecision decision)
    {
        Client a = await SignInAsync();
        Client b = await SignInAsync();
        ClientUserFile file = null!;

        await OnAsync(a, async () => file = (await a.Files.SaveNewFileAsync(MyTabsTests.Tab("Song"), "Song", null))!);
        await OnAsync(b);
        await OnAsync(a, async () => await a.Files.SaveFileAsync(MyTabsTests.Tab("Edited on A"), file.Id));
        // A's edit is already on the server, so B's sync pulls it over B's unpushed edit.
        await OnAsync(b, async () => await b.Files.SaveFileAsync(MyTabsTests.Tab("Edited on B"), file.Id));

        // B pulled A's version over its own edit: the content waits for a decision.
        Paths.AppDataFolder = b.Folder;
        Assert.True(await b.Files.IsFileInConflictAsync(file.Id));
        // The resolver is built from B's services, because B is the client holding the conflict.
        var resolver = new SyncConflictResolver(b.User, null!, b.Courses, b.Files);
        // The conflict is on the file's content hash, the case the sync produced above.
        var conflict = new ConflictItemViewModel { Type = SyncEntityType.File, Metadata = ConflictualMetadata.Sha256, Id = file.Id };
        Assert.True(await resolver.ResolveConflictAsync(conflict, decision));
        // B syncs first to push the resolved state; A syncs after it and pulls that state.
        await OnAsync(b);
        await OnAsync(a);

        // B is the local side, so KeepLocal gives B's edit. KeepRemote and KeepBoth leave A's edit
        // under the original id.
        string expected = decision == SyncConflictDecision.KeepLocal ? "Edited on B" : "Edited on A";
        foreach (Client client in new[] { a, b })
        {
            Paths.AppDataFolder = client.Folder;
            Assert.False(await client.Files.IsFileInConflictAsync(file.Id));
            Assert.Equal(expected, TabName(client, file.Id));

            List<ClientUserFile> files = await client.Files.GetNonDeletedFilesAsync("", false, null);
            if (decision == SyncConflictDecision.KeepBoth)
            {
                // The local version is kept beside it, as a copy.
                ClientUserFile copy = files.Single(f => f.Id != file.Id);
                // With KeepBoth, the copy's name comes from Common.NameCopy_Local, applied to the
                // original name "Song".
                Assert.Equal(string.Format(Common.NameCopy_Local, "Song"), copy.Name);
                Assert.Equal("Edited on B", TabName(client, copy.Id));
            }
            else Assert.Single(files);
        }
    }

    [Fact]
    public async Task HandpanAndCourse_SyncLikewise()
    {
        Client a = await SignInAsync();
        Client b = await SignInAsync();
        string courseId = Guid.NewGuid().ToString();
        // The course exists only on the server at first, so A's OpenCourseAsync has to fetch it.
        SyncRoutes.RegisterCourseFile(courseId, "Course", "Teacher", PanFileWriter.WriteBytes(MyTabsTests.Tab("Lesson")).Value);

        await OnAsync(a, async () =>
        {
            Assert.Equal(HandpanSaveResult.Saved, await a.Handpans.SaveNewAsync(HandpanTests.MakeKurd("My Kurd")));
            Assert.Equal("Lesson", ((await a.Courses.OpenCourseAsync(courseId))!.Content as TablatureModel)!.Name);
            // A's saved notes over the course are what B must receive.
            Assert.NotNull(await a.Courses.SaveCourseAsync(MyTabsTests.Tab("Lesson with my notes"), courseId));
        });

        await OnAsync(b);
        // The folder is selected again because the asserts below read B's local data directly.
        Paths.AppDataFolder = b.Folder;
        UserHandpanItem handpan = Assert.Single(await b.Handpans.GetHandpanItemsAsync());
        Assert.Equal("My Kurd", handpan.Name);
        Assert.Equal("Lesson with my notes", ((await b.Courses.OpenCourseAsync(courseId))!.Content as TablatureModel)!.Name);

        // A push that writes the row while a save waits for the database keeps what it wrote.
        var gate = new TaskCompletionSource();
        // The queued work holds the database queue until gate is released, so the save's database
        // write has to wait behind it.
        Task push = LocalDBContext.QueueAsync(async db =>
        {
            await gate.Task;
            (await db.UserCourses.FindAsync(b.User.UserId, courseId))!.Sha256_Base = "pushed";
            await db.SaveChangesAsync();
        });
        string coursePath = Paths.UserCourseFilePath(b.User.UserId, courseId);
        // The hash before saving, used below to tell when the save has written the new content.
        string before = CryptographyService.ComputeSHA256FromFile(coursePath);
        Task<ClientUserCourse?> save = b.Courses.SaveCourseAsync(MyTabsTests.Tab("Lesson, second take"), courseId);
        while (!save.IsCompleted && CryptographyService.ComputeSHA256FromFile(coursePath) == before) await Task.Delay(10);
        // The gate opens only after the save has written the file (or has finished), so its
        // database write is already waiting behind the push.
        gate.SetResult();
        await push;
        // The base hash written by the push survives, and the state set by the save is Dirty. The
        // save updated the row after the push instead of overwriting it with the values it read
        // before.
        Assert.Equal(("pushed", MetadataState.Dirty), ((await save)!.Sha256_Base, (await save)!.Sha256_State));
    }
}
