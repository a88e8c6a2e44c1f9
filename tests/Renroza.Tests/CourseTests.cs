/*
 * Drives courses and bundles end to end through the app's own services and view models, against an
 * API server that InitializeAsync starts in-process before each test. The server's Accounts
 * service is used directly to create users, set roles and grant course tokens. Each SignInAsync
 * builds a separate client with a fresh data folder and database, so the admin and the user never
 * share local files. One ScriptedDialogs serves every client of a test; its FillCourse and Link
 * must be set before the command that shows the matching dialog. CourseOpener takes the place of
 * the main window's open service, so a test can read which course file, if any, was let through.
 */
using Avalonia.Headless.XUnit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Renroza.ApiServer;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.Handpan;
using Renroza.Services.User;
using Renroza.ViewModels;

namespace Renroza.Tests;

// Needs the app and stubs/ApiServer referenced. Courses through the program's classes
// against the stand-in: an admin uploads a course from a bundle of My Tabs, a user lists it and
// opens it with its token, not without, and offline from the copy. Bundles in the editor: built,
// reordered by drag and drop, saved and read back; a tab saved as its own file.
public class CourseTests : TestBase, IAsyncLifetime
{
    /// <summary>
    /// Shared by every account NewAccount creates, so SignInAsync can log any of them in.
    /// </summary>
    private const string Password = "Password-1234";
    private WebApplication _server = null!;
    private string _address = "";
    /// <summary>
    /// Resolved from the server's own container, so tests change accounts on the server directly
    /// rather than through the API.
    /// </summary>
    private Accounts _accounts = null!;
    /// <summary>
    /// Passed to every client built in a test, so setting FillCourse or Link affects whichever
    /// client shows the next dialog.
    /// </summary>
    private readonly ScriptedDialogs _dialogs = new();

    /// <summary>
    /// StartAsync returns the running app and its address; every later SignInAsync points its
    /// client at that address.
    /// </summary>
    public async Task InitializeAsync()
    {
        (_server, _address) = await Renroza.ApiServer.Program.StartAsync();
        _accounts = _server.Services.GetRequiredService<Accounts>();
    }

    /// <summary>
    /// Runs after each test, including the one that already stopped the server to test offline
    /// opening.
    /// </summary>
    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// Answers every dialog with OK, after filling the forms the test expects.
    /// </summary>
    private sealed class ScriptedDialogs : IDialogManager
    {
        /// <summary>
        /// Given the upload form before the dialog resolves; left null, the form stays as its view
        /// model made it.
        /// </summary>
        public Action<UploadCourseViewModel>? FillCourse;
        public string? Link;

        /// <summary>
        /// Dispatches on the dialog's content type; any other content is only answered true.
        /// </summary>
        public Task<bool> ShowAsync(DialogViewModel viewModel)
        {
            if (viewModel.Content is UploadCourseViewModel form)
                FillCourse?.Invoke(form);
            else if (viewModel.Content is BundleLinkDialogViewModel link)
                link.Link = Link;
            // Answering true stands for pressing OK, so the awaiting command carries on.
            return Task.FromResult(true);
        }

        public void Show(DialogViewModel viewModel, bool showOverlay = false) { }
        public void Close(DialogViewModel viewModel) { }
        public Task ShowMessageAsync(string title, string message, double width = 500) => Task.CompletedTask;
        /// <summary>
        /// Returning true confirms every delete.
        /// </summary>
        public Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null!) => Task.FromResult(true);
    }

    /// <summary>
    /// What the main window does with a course: its copy is opened, and shown only when the file's
    /// token is one the user may open.
    /// </summary>
    private sealed class CourseOpener(IUserCourseSyncService courses, IAuthorizationService authorization) : IOpenFileService
    {
        /// <summary>
        /// Stays null when the copy cannot be read or the token check fails, which is how the test
        /// sees a refused course.
        /// </summary>
        public PanFile? Opened;

        public async Task<bool> OpenCourseAsync(string courseId, string fileName, TablatureWritePermission writePermission)
        {
            // The test later calls this same service method after stopping the server, to read the
            // copy on disk.
            var file = await courses.OpenCourseAsync(courseId);
            // The null check comes first so AccessToken is never read from a missing file.
            if (file == null || !authorization.CanAccessFile(file.AccessToken))
                return false;
            Opened = file;
            return true;
        }

        /// <summary>
        /// Open paths these tests never use throw, so an unexpected call fails the test.
        /// </summary>
        public Task CreateNewFileAsync() => throw new NotSupportedException();
        public Task OpenLocalFileAsync(LocalFileViewModel localFile) => throw new NotSupportedException();
        public Task<TablatureEditorViewModel?> OpenTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree) => throw new NotSupportedException();
        public Task ReviewTabLibraryFileAsync(TablatureSubmittedNotification notification, Guid notificationId) => throw new NotSupportedException();
        public Task<bool> DownloadTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree, string folderId) => throw new NotSupportedException();
        public Task<bool> CanCloseOpenFilesAsync(bool logout) => throw new NotSupportedException();
    }

    /// <summary>
    /// A random email and a nine-character username keep the several accounts of one test distinct.
    /// </summary>
    private string NewAccount(UserRole role = UserRole.User)
    {
        var email = Guid.NewGuid().ToString("N") + "@example.test";
        _accounts.Create(new SignUpRequest { Email = email, Username = "u" + Guid.NewGuid().ToString("N")[..8], Password = Password });
        // The role is set after creation; callers omitting it get User.
        _accounts.SetRole(email, role);
        return email;
    }

    /// <summary>
    /// A client of its own (data folder, database, services as the app registers them), signed in.
    /// </summary>
    private async Task<ServiceProvider> SignInAsync(string email)
    {
        // A new data folder and database for each sign-in give each client its own local storage.
        NewDataFolder();
        await new DatabaseUpdater().UpdateAsync();

        // Adds, on top of the online client registrations, what the course page needs.
        var services = OnlineClientServices(_address, _dialogs);
        services
            .AddSingleton<ILoadingService, LoadingService>()
            .AddSingleton<IAuthorizationService, AuthorizationService>()
            .AddSingleton<ISyncConflictResolver, SyncConflictResolver>()
            .AddSingleton<IOpenFileService, CourseOpener>()
            .AddTransient<CoursePresenterViewModel>();

        var provider = Client(services.BuildServiceProvider());
        // Tokens are read at sign-in; one granted later counts only after signing in again.
        Assert.True(await provider.GetRequiredService<UserManager>().LoginAsync(email, Password));
        return provider;
    }

    /// <summary>
    /// One section of two lessons, which the card's LessonsCount of 2 reflects.
    /// </summary>
    private static BundleModel Course() => new()
    {
        Name = "Kurd grooves",
        Author = "Sam Rivers",
        Items =
        [
            new BundleSectionModel
            {
                Name = "Basics", ItemType = BundleItemType.Section,
                Items = [new BundleFileModel("Lesson 1", Tab("Lesson 1"), "", "1"), new BundleFileModel("Lesson 2", Tab("Lesson 2"), "", "2")]
            }
        ]
    };

    /// <summary>
    /// Single throws when the author group or the course is missing or duplicated, failing the
    /// test.
    /// </summary>
    private static CourseViewModel Card(CoursePresenterViewModel presenter, string courseId) =>
        presenter.PartnerCourses.Single(c => c.Name == "Sam Rivers").Courses.Single(c => c.CourseId == courseId);

    [Fact]
    public async Task AdminUploads_UserListsByAuthor_OpensWithToken_NotWithout_AndOfflineFromTheCopy()
    {
        // A random suffix keeps course ids distinct.
        string courseId = "course_" + Guid.NewGuid().ToString("N")[..8];

        // The admin uploads a bundle of My Tabs as a course.
        var admin = await SignInAsync(NewAccount(UserRole.Admin));
        // The saved file in the admin's My Tabs is what the upload form's File points at.
        var bundleFile = await admin.GetRequiredService<SyncEngine>().SaveNewFileAsync(new PanFile { Content = Course() }, "Kurd grooves", null!);
        Assert.NotNull(bundleFile);
        // Set before the upload command, since that command shows the form dialog.
        _dialogs.FillCourse = form =>
        {
            form.Id = courseId;
            form.Author = "Sam Rivers";
            form.Name = "Kurd grooves";
            form.ReleaseDate = DateTimeOffset.UtcNow.AddDays(-1);
            form.File = new LocalFileViewModel(bundleFile!, null, null!, null!, null!, false);
        };
        var adminPage = admin.GetRequiredService<CoursePresenterViewModel>();
        // Admin mode follows from the Admin role given to this account.
        Assert.True(adminPage.IsAdminMode);
        // Awaited through ExecuteAsync so the upload completes before the user signs in.
        await ((AsyncCommand)adminPage.UploadCourseCommand).ExecuteAsync(null);

        // A user without the token sees it under its author and cannot open it.
        string email = NewAccount();
        var user = await SignInAsync(email);
        var page = user.GetRequiredService<CoursePresenterViewModel>();
        // Cards exist only after the page has loaded the course list.
        await page.LoadPageAsync();
        CourseViewModel card = Card(page, courseId);
        Assert.Equal(2, card.Model.LessonsCount);
        // The open command still runs without access; the refusal shows as Opened staying null.
        Assert.False(card.HasAccess);
        var opener = (CourseOpener)user.GetRequiredService<IOpenFileService>();
        await ((AsyncCommand)page.OpenCourseCommand).ExecuteAsync(card);
        Assert.Null(opener.Opened);

        // With the token (given by the server, read at sign-in) the course opens.
        _accounts.GrantCourseToken(email, courseId);
        user = await SignInAsync(email);
        page = user.GetRequiredService<CoursePresenterViewModel>();
        await page.LoadPageAsync();
        card = Card(page, courseId);
        Assert.True(card.HasAccess);
        opener = (CourseOpener)user.GetRequiredService<IOpenFileService>();
        await ((AsyncCommand)page.OpenCourseCommand).ExecuteAsync(card);
        // The granted token is the course id, so the opened file carries it.
        Assert.Equal(courseId, opener.Opened!.AccessToken);
        Assert.Equal(new[] { "Lesson 1", "Lesson 2" }, Lessons((BundleModel)opener.Opened.Content));

        // Server stopped: the copy on disk opens.
        await _server.StopAsync();
        var offline = await user.GetRequiredService<IUserCourseSyncService>().OpenCourseAsync(courseId);
        Assert.Equal(new[] { "Lesson 1", "Lesson 2" }, Lessons((BundleModel)offline!.Content));
    }

    private static List<string> Lessons(BundleModel bundle)
    {
        var names = new List<string>();
        // Names come in the order ForEachLesson visits them.
        bundle.ForEachLesson(l => names.Add(l.Name));
        return names;
    }

    // BUNDLES IN THE EDITOR =============================================================================

    private static TablatureModel Tab(string name)
    {
        // One bar of four beats, each of four subdivisions, with no notes; the name tells lessons
        // apart.
        return new TablatureModel
        {
            Name = name,
            Artist = "Someone",
            Infos = "",
            Bars = [new BarModel { NumberOfBeats = 4 }],
            TempoVariations = [new TempoVariationModel(0, 0, 120, 120, 0)],
            Tracks =
            [
                new TrackModel
                {
                    Name = "D Kurd 9", Volume = 50, HandpanModel = Kurd9(),
                    Beats = Enumerable.Range(0, 4).Select(b => new BeatModel { BarIndex = 0, BeatIndex = (byte)b, NumberOfSubdivision = 4 }).ToList(),
                    SplitSubdivisions = [], Annotations = [], Notes = [],
                },
            ],
        };
    }

    /// <summary>
    /// Each item as "type:name[:link]", depth first, indented by depth.
    /// </summary>
    private static string Describe(BundleSectionModel item, int depth = 0)
    {
        // A link is appended only when non-empty; for example a section named Basics at depth 1
        // gives " Section:Basics".
        var line = new string(' ', depth) + item.ItemType + ":" + item.Name + (item is BundleFileModel f && !string.IsNullOrEmpty(f.Link) ? ":" + f.Link : "");
        // Children follow their parent, depth first; null Items count as none.
        return string.Join("\n", new[] { line }.Concat((item.Items ?? []).Select(i => Describe(i, depth + 1))));
    }

    [AvaloniaFact]
    public async Task Bundle_BuiltReorderedSavedAndReadBack_AndATabSavedAsItsOwnFile()
    {
        // Desktop services without sign-in; this test never talks to the server.
        var services = await DesktopServicesAsync();

        var sync = services.GetRequiredService<SyncEngine>();
        // Built here and handed to the editor, so the test holds the very instance the editor
        // uses.
        var bundles = new EditorModule_BundleManager(_dialogs, sync, services.GetRequiredService<ApiClient>(), services.GetRequiredService<SasClient>());
        var editor = ActivatorUtilities.CreateInstance<TablatureEditorViewModel>(services, bundles);
        // A new file with editing and structure changes allowed, which the bundle commands need.
        editor.FileInfo = new OpenFileInfo { FileSource = OpenFileSource.New, AccessToken = PanFile.DefaultAccessToken, FileName = "Intro", CanEdit = true, CanEditStructure = true };
        Assert.True(await editor.InitializeAsync(Tab("Intro")));

        // Build: the open tab becomes a bundle; two sections, two new tabs in the first, a link.
        bundles.CreateBundleCommand.Execute(null);
        BundleViewModel bundle = bundles.Bundle!;
        bundles.AddSectionCommand.Execute(bundle);
        bundles.AddSectionCommand.Execute(bundle);
        var (first, second) = ((BundleSectionViewModel)bundle.Items[0], (BundleSectionViewModel)bundle.Items[1]);
        await ((AsyncCommand)bundles.AddTablatureCommand).ExecuteAsync(first);
        await ((AsyncCommand)bundles.AddTablatureCommand).ExecuteAsync(first);
        var (tab1, tab2) = ((BundleTablatureViewModel)first.Items[0], (BundleTablatureViewModel)first.Items[1]);
        // Set before EditLinkCommand, which shows the link dialog.
        _dialogs.Link = "https://example.com/lesson";
        await ((AsyncCommand)bundles.EditLinkCommand).ExecuteAsync(tab1);

        // Reorder by drag and drop: the second tab above the first; the intro into the second section.
        var intro = (BundleTablatureViewModel)bundle.Items.Single(i => i is BundleTablatureViewModel);
        // Dragged item first, target second: a tab dropped on a tab goes above it, an item dropped
        // on a section goes into it, as the asserts show.
        bundles.Drop(tab2, tab1);
        bundles.Drop(intro, second);
        Assert.Equal(new BundleItemViewModel[] { tab2, tab1 }, first.Items);
        Assert.Equal(new BundleItemViewModel[] { intro }, second.Items);
        Assert.Equal(new BundleItemViewModel[] { first, second }, bundle.Items);

        // Saved and read back equal.
        var saved = await editor.GetPanFileAsync();
        var path = Path.Combine(Paths.AppDataFolder, "bundle.pan");
        Assert.True((await PanFileWriter.WriteToFileAsync(path, saved)).IsSuccess);
        var read = PanFileReader.ReadFromPath(path);
        Assert.True(read.IsSuccess, read.Error);
        Assert.Equal(Describe((BundleModel)saved.Content), Describe((BundleModel)read.Value.Content));
        Assert.Contains("https://example.com/lesson", Describe((BundleModel)read.Value.Content));

        // A tab saved as its own file opens alone.
        await ((AsyncCommand)bundles.SaveAsCommand).ExecuteAsync(tab1);
        var file = (await sync.GetNonDeletedFilesAsync("", false, null)).Single(f => f.Name!.EndsWith(" - " + tab1.Name));
        var alone = sync.OpenFile(file.Id);
        Assert.True(alone.IsSuccess, alone.Error);
        // The file opens as a lone TablatureModel, not a bundle, with the tab's name.
        Assert.Equal(tab1.Tablature.Name.Name, Assert.IsType<TablatureModel>(alone.Value.Content).Name);
    }
}
