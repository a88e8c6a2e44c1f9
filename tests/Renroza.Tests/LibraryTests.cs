/*
 * Drives the tab library and publishing flows through the client's services and view models
 * against an API server started inside the test process. For each test, InitializeAsync starts the
 * server, takes its Accounts, and updates the local database. Tests then seed tabs over HTTP with
 * SeedAsync and create signed-in users directly in Accounts with SignUp, which returns an
 * ApiClient carrying the session's token. ClientAsync builds the client-side graph the upload
 * service needs, including the process-wide IoC. DisposeAsync shuts the server down.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Renroza.ApiServer;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Services;
using Renroza.Services.DAL;
using Renroza.Services.FileSync;
using Renroza.Services.Handpan;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;
using Renroza.Services.User;
using Renroza.ViewModels;

namespace Renroza.Tests;

// Needs the app and stubs/ApiServer referenced. The tab library and publishing through the
// program's services and view models, against the stand-in started in this process. Tabs are put
// in the stand-in by the test's own call (api/test/tablatures); plans and roles by Accounts.
public class LibraryTests : TestBase, IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync, which xUnit runs before each test on a fresh instance, so the null!
    /// values are never read.
    /// </summary>
    private WebApplication _server = null!;
    private string _address = "";
    private Accounts _accounts = null!;

    public async Task InitializeAsync()
    {
        (_server, _address) = await Renroza.ApiServer.Program.StartAsync();
        // Taken from the server's own container, so accounts, roles and plans changed through it
        // are the ones the server's routes see.
        _accounts = _server.Services.GetRequiredService<Accounts>();
        await new DatabaseUpdater().UpdateAsync();
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// Always hands out the same token, and refresh always answers Unauthorized, so a rejected
    /// token is never renewed during a test.
    /// </summary>
    private class Session(string? token) : IAuthSession
    {
        public string? GetAccessToken() => token;
        public Task<ApiRequestResult> TryRefreshTokenAsync() => Task.FromResult(ApiRequestResult.Unauthorized);
        public Task OnUnauthorizedAsync() => Task.CompletedTask;
    }

    /// <summary>
    /// The trailing slash lets relative routes such as "api/tablatures/upload" resolve under the
    /// server address. The header handler is given an HttpClientHandler as its inner handler to
    /// send through.
    /// </summary>
    private ApiClient Api(string? token) =>
        new(_address + "/", new ApiHeaderHandler(() => new Session(token), new ApplicationSettings()) { InnerHandler = new HttpClientHandler() });

    /// <summary>
    /// The role is set before the session opens so the returned user data carries it. The premium
    /// test likewise opens a new session after changing the plan.
    /// </summary>
    private (UserModel User, ApiClient Api) SignUp(string name, UserRole role = UserRole.User)
    {
        var user = _accounts.Create(new SignUpRequest { Email = name + "@example.org", Username = name, Password = "Passw0rd!" });
        _accounts.SetRole(user.Email, role);
        var login = _accounts.OpenSession(user, null);
        return (login.UserData, Api(login.AccessToken));
    }

    /// <summary>
    /// Builds a minimal tab: one bar of 4 beats and one track whose single beat is split in 2, with
    /// a Ding on subdivision 0 and Tonefield1 on subdivision 1. The title becomes the tablature
    /// name, which the download test reads back.
    /// </summary>
    private static byte[] Pan(string title)
    {
        var track = new TrackModel
        {
            Name = "Track", HandpanModel = Kurd9(), Annotations = [], SplitSubdivisions = [],
            Beats = [new BeatModel { BarIndex = 0, BeatIndex = 0, NumberOfSubdivision = 2 }],
            Notes = [new NoteModel { Note = (byte)ENotation.Ding }, new NoteModel { SubdivisionIndex = 1, Note = (byte)ENotation.Tonefield1 }]
        };
        var tablature = new TablatureModel { Name = title, Artist = "Artist", Infos = "", Tracks = [track], Bars = [new BarModel { NumberOfBeats = 4 }], TempoVariations = [new TempoVariationModel(0, 0, 90, 90, 0)] };
        return PanFileWriter.WriteBytes(new PanFile { Content = tablature }).Value;
    }

    /// <summary>
    /// Posts without any token. Each DTO is sent together with its .pan bytes in base64, and the
    /// server answers with the new ids. The download test indexes those ids by seed position.
    /// </summary>
    private async Task<List<string>> SeedAsync(IEnumerable<PublishedTablatureDto> tabs)
    {
        using var http = new HttpClient { BaseAddress = new Uri(_address + "/") };
        var seeds = tabs.Select(t => new LibraryRoutes.TestTablature { Tablature = t, FileBase64 = Convert.ToBase64String(Pan(t.Title)) });
        var response = await http.PostAsJsonAsync("api/test/tablatures", seeds);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<List<string>>())!;
    }

    /// <summary>25 tabs: "Ocean 00".."Ocean 11" by Lena (house tabs), "River 12".."River 24" by a community author.</summary>
    private Task<List<string>> SeedLibraryAsync() => SeedAsync(Enumerable.Range(0, 25).Select(i => new PublishedTablatureDto
    {
        Title = (i < 12 ? "Ocean " : "River ") + i.ToString("00"),
        Artist = i % 2 == 0 ? "Lena Farrow" : "Oscar Bellamy",
        Author = i < 12 ? "Renroza" : "Robin",
        AuthorId = i < 12 ? "house" : "robin",
        IsOfficialTab = i < 12,
        Scale = "D Kurd 9",
        ScaleFilter = "Kurd",
        Difficulty = i % 3 == 0 ? Difficulty.Easy : Difficulty.Hard,
        Views = i * 10,
        IsFree = i == 0,
        IsVisible = true,
        Tags = ["Calm"]
    }));

    /// <summary>
    /// Each call gets its own empty in-memory cache, so a new instance reads only what the server
    /// returns.
    /// </summary>
    private static LibraryService Library(ApiClient api) => new(api, new InMemoryLibraryCache(), new SasClient());

    [Fact]
    public async Task TextSearchAndFilter_ReturnTheMatchingTabsInTheChosenOrder_AcrossPages()
    {
        await SeedLibraryAsync();
        var (_, api) = SignUp("reader");
        var library = Library(api);

        // The lower-case "ocean" matches all 12 "Ocean" titles. Sorting Z to A puts "Ocean 11"
        // first.
        var search = new TablatureSearchParams { SearchText = "ocean", SortOption = TablatureSortOption.TitleZA };
        var page = (await library.SearchTablaturesAsync(search)).Content!;
        Assert.Equal(12, page.TotalCount);
        Assert.Equal("Ocean 11", page.Results[0].Title);
        Assert.NotNull(page.Facets);

        // Every seed has ScaleFilter "Kurd", so all 25 match. Views are i*10, so the most popular
        // order is seed 24 down to seed 0.
        var filtered = new TablatureSearchParams { SortOption = TablatureSortOption.MostPopular, Filters = [new Filter(FilterType.Scale, "Kurd", "Kurd")] };
        var first = (await library.SearchTablaturesAsync(filtered)).Content!;
        // The same params object is reused with only the page changed. Because the first page is
        // full and the two pages together hold all 25 ids, the page size is at least 13.
        filtered.PageIndex = 1;
        var second = (await library.SearchTablaturesAsync(filtered)).Content!;
        var all = first.Results.Concat(second.Results).ToList();
        Assert.Equal(25, first.TotalCount);
        Assert.Equal(first.PageSize, first.Results.Count);
        Assert.Equal(25, all.Select(t => t.Id).Distinct().Count());
        // The joined pages must still be in descending views, so page 2 continues where page 1
        // stopped.
        Assert.Equal(all.OrderByDescending(t => t.Views).Select(t => t.Id), all.Select(t => t.Id));

        // Rivers are seeds 12 to 24. Of these, 12, 15, 18, 21 and 24 are Easy (i % 3 == 0), which
        // leaves 8 Hard.
        var both = new TablatureSearchParams { SearchText = "river", Filters = [TabLibraryHelpers.GetFilter(Difficulty.Hard, 0)] };
        var hardRivers = (await library.SearchTablaturesAsync(both)).Content!;
        Assert.Equal(8, hardRivers.TotalCount);
        Assert.All(hardRivers.Results, t => Assert.True(t.Difficulty == Difficulty.Hard && t.Title.StartsWith("River")));
    }

    // The results page offers only the filters that narrow its results: one that every result has
    // (all 13 rivers are Kurd, tagged Calm, by one author) is left out.
    [Fact]
    public async Task SearchResults_OfferOnlyTheFiltersThatNarrowThem()
    {
        await SeedLibraryAsync();
        var (user, api) = SignUp("narrower");
        // The dialog filler does nothing because no publish form opens in this test.
        var (upload, _, users) = await ClientAsync(user, api, new FormFiller(_ => { }));
        var tabLibrary = new TabLibraryViewModel(Library(api), upload, new AuthorizationService(users), new NewTablatureStore(new NotificationBus(api), users), null!,
            new LibraryTransposer(new HandpanStore(api, users, new KeyValueStore())), null!);
        var results = new TablatureResultsViewModel(tabLibrary, Library(api), new TablatureSearchParams { SearchText = "river" }, TablatureResultsContext.Search);

        // Initializing runs the search and fills the Filters of the shared TabLibraryViewModel,
        // which the assertions below read.
        await results.InitializeAsync();

        Assert.Equal(13, results.Tablatures.Count);
        Assert.NotEmpty(tabLibrary.Filters);
        // A filter counting all 13 would not narrow the results. The filter's Display is the
        // failure message, so a failing run names the offending filter.
        Assert.All(tabLibrary.Filters.SelectMany(c => c.Filters), f => Assert.True(f.Filter.TablatureCount < 13, f.Filter.Display));
    }

    [Fact]
    public async Task ArtistsAndCommunityPages_Fill()
    {
        await SeedLibraryAsync();
        var (_, api) = SignUp("browser");
        var library = Library(api);
        var tabLibrary = new TabLibraryViewModel();

        var artists = new FiltersResultsViewModel(tabLibrary, library, FilterType.Artist, FilterSortOption.Alphabetical);
        await artists.InitializeAsync();
        // The seeds alternate between two artists by parity, so exactly two entries appear,
        // alphabetically.
        Assert.Equal(["Lena Farrow", "Oscar Bellamy"], artists.Items.Select(f => f.Display));

        var community = new FiltersResultsViewModel(tabLibrary, library, FilterType.Author, FilterSortOption.MostTablature);
        await community.InitializeAsync();
        // The community author has seeds 12 to 24, which is 13 tabs against the house author's 12,
        // so it comes first when sorted by count.
        Assert.Equal("Robin", community.Items[0].Display);
        Assert.Equal(13, community.Items[0].TablatureCount);
    }

    [Fact]
    public async Task Download_GivesTheTabsFile_AndALikeCountsOnce()
    {
        // The ids come back in seed order, so ids[0] is seed 0, the only one with IsFree.
        var ids = await SeedLibraryAsync();
        var (_, api) = SignUp("fan");
        var library = Library(api);

        // Tab 0 is free: a free account downloads it.
        byte[]? bytes = await library.DownloadBytesAsync(ids[0], false);
        // The bytes must parse as a .pan file whose name is the seed's title, as written by Pan.
        var read = PanFileReader.ReadFromBytes(bytes!);
        Assert.True(read.IsSuccess);
        Assert.Equal("Ocean 00", ((TablatureModel)read.Value.Content).Name);
        // Tab 1 is not: the free account gets nothing.
        Assert.Null(await library.DownloadBytesAsync(ids[1], false));

        // The same like is sent twice. Both calls succeed, and the count read below stays at 1.
        Assert.True(await library.LikeTablatureAsync(ids[2], true, 1));
        Assert.True(await library.LikeTablatureAsync(ids[2], true, 1));
        // A new LibraryService with its own cache, so the likes are read from the server.
        var fresh = (await Library(api).GetTablatureAsync(ids[2])).Content!;
        Assert.Equal(1, fresh.Likes);
        Assert.True(fresh.LikedByMe);
    }

    private class FormFiller(Action<PublishFileViewModel> fill) : IDialogManager
    {
        /// <summary>
        /// Fills a publish form if one is shown. It answers true unless the content reports an
        /// error, so an incomplete form behaves like a cancelled dialog; content that is null
        /// counts as accepted.
        /// </summary>
        public Task<bool> ShowAsync(DialogViewModel viewModel)
        {
            if (viewModel.Content is PublishFileViewModel form)
                fill(form);
            return Task.FromResult(viewModel.Content?.HasError() != true);
        }

        /// <summary>
        /// The remaining members do nothing, and delete confirmations always answer yes.
        /// </summary>
        public void Show(DialogViewModel viewModel, bool showOverlay = false) { }
        public void Close(DialogViewModel viewModel) { }
        public Task ShowMessageAsync(string title, string message, double width = 500) => Task.CompletedTask;
        public Task<bool> ConfirmDeleteAsync(string title, string message, double width = 600, string okButtonText = null!) => Task.FromResult(true);
    }

    /// <summary>The client's side of one signed-in user: what LibraryUploadService stands on.</summary>
    private async Task<(LibraryUploadService Upload, ToastManager Toasts, UserManager Users)> ClientAsync(UserModel user, ApiClient api, IDialogManager dialogs)
    {
        var keyValueStore = new KeyValueStore();
        // Declared before the toast manager because PremiumService needs the toasts and the users.
        // The factory lambda captures the variable and reads it only when a premium toast is
        // created, after the assignment below.
        IPremiumService? premium = null;
        var toasts = new ToastManager(
            type => type == ToastProviderType.NeedPremium_Feature ? new ToastProvider_NeedPremium_Feature(premium!) : null!,
            _ => null!,
            new NotificationBus(api));
        // The session-token store and the user store share one key-value store.
        var users = new UserManager(api, new KeyValueSessionTokenStore(keyValueStore), new KeyValueUserStore(keyValueStore), toasts, () => null!);
        // Hands the session's user data, with its role and plan, to the UserManager before the
        // premium service is built on it.
        await users.UpdateUserAsync(user);
        premium = new PremiumService(users, toasts, api, dialogs);

        var services = new ServiceCollection()
            .AddSingleton(toasts)
            .AddSingleton<ILoadingService, LoadingService>()
            .AddSingleton(dialogs)
            .BuildServiceProvider();
        // IoC is process-wide, so every ClientAsync call initializes it again with this client's
        // toasts, loading service and dialogs.
        IoC.Init(services);

        var upload = new LibraryUploadService(new InMemoryLibraryCache(), toasts, new AuthorizationService(users), dialogs, api, users, keyValueStore);
        return (upload, toasts, users);
    }

    private static LocalFileViewModel LocalFile(string userId, string title)
    {
        // A new GUID id gives each call its own file, even when titles repeat.
        var file = new LocalFileViewModel { Id = Guid.NewGuid().ToString(), Name = title, Scale = "D Kurd 9" };
        var path = Paths.UserTablatureFilePath(userId, file.Id);
        // The user's tablature folder is created first, because File.WriteAllBytes does not create
        // directories.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, Pan(title));
        return file;
    }

    /// <summary>
    /// Artist, difficulty and one tag, which is enough for the publish form in the premium test to
    /// report no error.
    /// </summary>
    private static void Fill(PublishFileViewModel form)
    {
        form.Artist = "Me";
        form.Difficulty = Difficulty.Intermediate;
        form.AddTag("Zen");
    }

    [Fact]
    public async Task FreeUsersPublish_IsRefusedWithThePremiumMessage()
    {
        var (author, api) = SignUp("freeauthor");
        // The form would be complete, so the refusal comes from the premium check rather than the
        // dialog.
        var (upload, toasts, _) = await ClientAsync(author, api, new FormFiller(Fill));

        var published = await upload.UploadAsync(LocalFile(author.Id, "Free Song"));

        Assert.Null(published);
        // Exactly one toast is raised, built by the NeedPremium_Feature provider that ClientAsync
        // registers.
        Assert.Equal(Core.Localization.Notifications.NeedPremium_Feature_Title, Assert.Single(toasts.Toasts).Title);
        // The stand-in refuses it too, with the 402 the client reads as "premium needed".
        using var form = new MultipartFormDataContent { { new StringContent("{}"), "metadata" } };
        Assert.Equal(ApiRequestResult.NeedPremium_Feature, (await api.PostAsync("api/tablatures/upload", form)).Result);
    }

    [Fact]
    public async Task PremiumPublish_IsASubmission_AcceptedItIsInSearchAndPublishedTabs_RejectedItIsInHistory()
    {
        var (author, authorApi) = SignUp("author");
        // The plan runs 30 days from now.
        _accounts.SetPlan(author.Email, PremiumPlan.MonthlySubscription, DateTime.UtcNow.AddDays(30));
        // The earlier user data predates the plan, so a new session is opened to get user data
        // that includes it.
        author = _accounts.OpenSession(_accounts.FindUser(author.Id)!, null).UserData;
        var (upload, _, _) = await ClientAsync(author, authorApi, new FormFiller(Fill));

        PublishedTablatureDto? submitted = await upload.UploadAsync(LocalFile(author.Id, "Tide Song"));
        Assert.NotNull(submitted);
        // The upload returns the DTO flagged as waiting for validation rather than as published.
        Assert.True(submitted!.IsPendingValidation);
        var pending = (await upload.GetUserPublishedDataAsync(new TablatureSearchParams())).Content!;
        Assert.Single(pending.PendingSubmissions);
        // While pending, the tab is not visible to search.
        Assert.Equal(0, (await Library(authorApi).SearchTablaturesAsync(new TablatureSearchParams { SearchText = "tide" })).Content!.TotalCount);

        // The administrator reviews it, files it under a scale family and accepts it.
        var (admin, adminApi) = SignUp("reviewer", UserRole.Admin);
        var (adminUpload, _, _) = await ClientAsync(admin, adminApi, new FormFiller(_ => { }));
        // Read through the administrator's client, which can see the pending tab.
        var full = (await Library(adminApi).GetTablatureAsync(submitted.Id)).Content!;
        var review = new ReviewFileViewModel(full, new TablatureSubmittedNotification { TablatureId = full.Id, Title = full.Title, Artist = full.Artist, UserEmail = author.Email, UserName = author.Username });
        review.ScaleFilter = "Kurd";
        review.AcceptSubmission = true;
        Assert.False(review.HasError());
        // Filing the tab under "Kurd" and setting accept leaves the review error-free. The form it
        // produces is then sent as the acceptance.
        Assert.True((await adminUpload.AcceptSubmissionAsync(review.GetTablatureUploadForm(), "", null, "Welcome")).IsSuccess);

        var found = (await Library(authorApi).SearchTablaturesAsync(new TablatureSearchParams { SearchText = "tide" })).Content!;
        // Once accepted, the author's search finds exactly this tab, and so does the author's own
        // list of published tabs.
        Assert.Equal(submitted.Id, Assert.Single(found.Results).Id);
        var mine = (await upload.GetUserPublishedTabsAsync(new TablatureSearchParams())).Content!;
        Assert.Equal(submitted.Id, Assert.Single(mine.Results).Id);

        // The author opens the history once before the next decision.
        var bus = new NotificationBus(authorApi);
        var history = new SubmissionHistoryViewModel(bus);
        await history.InitializeAsync();

        // A second submission is rejected; once the unread notifications are fetched again, the
        // decision is in the history opened next.
        var (upload2, _, _) = await ClientAsync(author, authorApi, new FormFiller(Fill));
        PublishedTablatureDto? second = await upload2.UploadAsync(LocalFile(author.Id, "Short Song"));
        Assert.True((await adminUpload.RejectSubmissionAsync(second!.Id, "Too short")).IsSuccess);

        // The bus has no other source of notifications here, so the unread list is fetched and
        // published into it by hand.
        bus.Publish((await authorApi.GetAsync(ApiRoutes.NotificationsGetAllUnread, JsonContext.Default.ListNotificationDto)).Content!);
        // A new history is built after that publish; the one opened earlier is not reused.
        history = new SubmissionHistoryViewModel(bus);
        await history.InitializeAsync();
        Assert.Contains(history.Details.Items, i => !i.IsAccepted && i.Title == "Short Song" && i.Message == "Too short");
        Assert.Contains(history.Details.Items, i => i.IsAccepted && i.Title == "Tide Song");
    }
}
