/*
 * Shows the course catalogue. Courses are fetched from the server once and kept in a static list,
 * so every presenter instance and every page revisit reuses them. When the server call fails, the
 * current user's courses are read from the local database instead. Visible courses are grouped
 * into author categories in PartnerCourses, or into one local-courses category in fallback mode,
 * and sorted. The upload, update, delete and open commands call the server or file service and
 * then patch the static list and the categories by hand. The conflict banner follows counts from
 * the sync service; the constructor subscribes to it and Dispose unsubscribes.
 */
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using Renroza.Core;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Notification;

namespace Renroza.ViewModels;

/// <summary>
/// Base for pagination entries. Both setters raise change notifications only when the value
/// actually differs.
/// </summary>
public abstract class PaginationItem : BaseViewModel
{
    /// <summary>
    /// Stays -1 until a page number is assigned, which is the case for every PaginationSeparator.
    /// </summary>
    private int _pageNumber = -1;
    private bool _isSelected;

    public int PageNumber
    {
        get => _pageNumber;
        set
        {
            if (_pageNumber == value) return;

            _pageNumber = value;
            OnPropertyChanged(nameof(PageNumber));
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;

            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

}

/// <summary>
/// Marks a gap between page buttons and carries no page number of its own.
/// </summary>
public class PaginationSeparator : PaginationItem;

public class PaginationPage : PaginationItem
{
    /// <summary>
    /// Turns a zero-based index into a one-based display number, for example index 0 becomes page 1
    /// and index 7 becomes page 8.
    /// </summary>
    public PaginationPage(int index) => PageNumber = index + 1;
}

/// <summary>
/// A named group of course view models that the presenter builds, fills and sorts.
/// </summary>
public class CourseCategoryViewModel : BaseViewModel
{
    private string _name;
    private ObservableCollection<CourseViewModel> _courses = [];

    public string Name
    {
        get => _name;
        set
        {
            // Ordinal comparison, so a name differing only in case still counts as a change.
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;

            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public ObservableCollection<CourseViewModel> Courses
    {
        get => _courses;
        set
        {
            // ObservableCollection does not override Equals, so any new instance raises the
            // notification even with the same items; SortCourses relies on this when it swaps in a
            // sorted copy.
            if (Equals(_courses, value)) return;

            _courses = value;
            OnPropertyChanged(nameof(Courses));
        }
    }

    public CourseCategoryViewModel(string name) => Name = name;
}

/// <summary>
/// Design-time category with two sample courses, one of which has access.
/// </summary>
public class DesignCourseCategoryViewModel : CourseCategoryViewModel
{
    public DesignCourseCategoryViewModel() : base("Rhythm Circle Academy")
    {
        Courses =
        [
            new()
            {
                Name = "Cooking course",
                LessonsCountString = "12 lessons",
                HasAccess = true
            },
            new()
            {
                Name = "Alex Doe Workshop",
                LessonsCountString = "7 lessons"
            },
        ];
    }
}

/// <summary>
/// Drives the course page: loads courses from the server or the local cache, shows them in
/// categories, and runs the admin upload, update and delete commands. It acts as the ICourseHost
/// for each CourseViewModel it creates.
/// </summary>
public class CoursePresenterViewModel : HomePageViewModel, ICourseHost
{
    /// <summary>
    /// Static, so it is shared by all instances. It stays null until a server fetch succeeds, and a
    /// failed fetch leaves it null so the next load tries the server again.
    /// </summary>
    private static List<CourseModel> _courses;

    /// <summary>
    /// Starts true so the empty state is shown until the first DisplayCourses call decides
    /// otherwise.
    /// </summary>
    private bool _nothingToDisplay = true;
    private bool _isAdminMode;
    /// <summary>
    /// True while local fallback data is shown. It groups all courses under one local category and
    /// stops DisplayCourses from replacing the message left by the failed request.
    /// </summary>
    private bool _showLocalContent;
    private NotificationToast _conflictNotification;
    /// <summary>
    /// No loading path in this class fills this category; only the design-time subclass assigns it.
    /// </summary>
    private CourseCategoryViewModel _renrozaCourses = new("Renroza");  
    private ObservableCollection<CourseCategoryViewModel> _partnerCourses = [];
    private NoContentViewModel _noContent = new();
    private ICommand _uploadCourseCommand;
    private ICommand _updateCourseCommand;
    private ICommand _deleteCourseCommand;
    private ICommand _openCourseCommand;
    private ICommand _openCourseLinkCommand;
    private ICommand _refreshCommand;

    private readonly ToastManager _toastManager;
    private readonly IDialogManager _dialogManager;
    private readonly IAuthorizationService _authorizationService;
    private readonly ApiClient _apiClient;
    private readonly IOpenFileService _openFileService;
    private readonly IUserCourseSyncService _userCourseService;
    /// <summary>
    /// Its ResolveConflictsAsync is passed as the action of every conflict notification built here.
    /// </summary>
    protected readonly ISyncConflictResolver _conflictResolver;

    public bool IsAdminMode
    {
        get => _isAdminMode;
        set
        {
            if (_isAdminMode == value) return;

            _isAdminMode = value;
            OnPropertyChanged(nameof(IsAdminMode));
        }
    }

    public bool NothingToDisplay
    {
        get => _nothingToDisplay;
        set
        {
            if (_nothingToDisplay == value) return;

            _nothingToDisplay = value;
            OnPropertyChanged(nameof(NothingToDisplay));
        }
    }

    public NotificationToast ConflictNotification
    {
        get => _conflictNotification;
        set
        {
            if (Equals(_conflictNotification, value)) return;

            _conflictNotification = value;
            OnPropertyChanged(nameof(ConflictNotification));
        }
    }

    public CourseCategoryViewModel RenrozaCourses
    {
        get => _renrozaCourses;
        set
        {
            if (Equals(_renrozaCourses, value)) return;

            _renrozaCourses = value;
            OnPropertyChanged(nameof(RenrozaCourses));
        }
    }

    public ObservableCollection<CourseCategoryViewModel> PartnerCourses
    {
        get => _partnerCourses;
        set
        {
            if (Equals(_partnerCourses, value)) return;

            _partnerCourses = value;
            OnPropertyChanged(nameof(PartnerCourses));
        }
    }

    public NoContentViewModel NoContent
    {
        get => _noContent;
        set
        {
            if (Equals(_noContent, value)) return;

            _noContent = value;
            OnPropertyChanged(nameof(NoContent));
        }
    }

    public ICommand UploadCourseCommand
    {
        get => _uploadCourseCommand;
        set
        {
            if (Equals(_uploadCourseCommand, value)) return;

            _uploadCourseCommand = value;
            OnPropertyChanged(nameof(UploadCourseCommand));
        }
    }

    public ICommand UpdateCourseCommand
    {
        get => _updateCourseCommand;
        set
        {
            if (Equals(_updateCourseCommand, value)) return;

            _updateCourseCommand = value;
            OnPropertyChanged(nameof(UpdateCourseCommand));
        }
    }

    public ICommand DeleteCourseCommand
    {
        get => _deleteCourseCommand;
        set
        {
            if (Equals(_deleteCourseCommand, value)) return;

            _deleteCourseCommand = value;
            OnPropertyChanged(nameof(DeleteCourseCommand));
        }
    }

    public ICommand OpenCourseCommand
    {
        get => _openCourseCommand;
        set
        {
            if (Equals(_openCourseCommand, value)) return;

            _openCourseCommand = value;
            OnPropertyChanged(nameof(OpenCourseCommand));
        }
    }

    public ICommand OpenCourseLinkCommand
    {
        get => _openCourseLinkCommand;
        set
        {
            if (Equals(_openCourseLinkCommand, value)) return;

            _openCourseLinkCommand = value;
            OnPropertyChanged(nameof(OpenCourseLinkCommand));
        }
    }

    public ICommand RefreshCommand
    {
        get => _refreshCommand;
        set
        {
            if (Equals(_refreshCommand, value)) return;

            _refreshCommand = value;
            OnPropertyChanged(nameof(RefreshCommand));
        }
    }

    /// <summary>
    /// Used by the design-time subclasses. It leaves every service and command unassigned, and
    /// those subclasses set dummy commands themselves.
    /// </summary>
    public CoursePresenterViewModel()
    {
    }

    public CoursePresenterViewModel(ToastManager toastManager,
        IDialogManager dialogManager,
        IAuthorizationService authorizationService,
        ApiClient apiClient,
        IOpenFileService openFileService,
        IUserCourseSyncService userCourseService,
        ISyncConflictResolver conflictResolver)
    {
        _toastManager = toastManager;
        _dialogManager = dialogManager;
        _authorizationService = authorizationService;
        _apiClient = apiClient;
        _openFileService = openFileService;
        _userCourseService = userCourseService;
        _conflictResolver = conflictResolver;

        // Each command wraps one handler below. The handlers that take a parameter expect a
        // CourseViewModel and return without doing anything for anything else.
        UploadCourseCommand = new AsyncCommand(UploadCourseAsync, false);
        UpdateCourseCommand = new AsyncCommand(UpdateCourseAsync, false);
        DeleteCourseCommand = new AsyncCommand(DeleteCourseAsync, false);
        OpenCourseCommand = new AsyncCommand(OpenCourseAsync, false);
        OpenCourseLinkCommand = new RelayCommand(OpenCourseLink);
        RefreshCommand = new AsyncCommand(LoadPageAsync, false);

        // Read once at construction, so a later change in the user's role does not reach an
        // existing instance.
        IsAdminMode = authorizationService.IsAdmin();

        // Paired with the unsubscribe in Dispose, so that a disposed presenter stops reacting to
        // conflict counts.
        _userCourseService.ConflictsCountChanged += OnConflictsChanged;
    }

    public override void Dispose()
    {
        base.Dispose();

        _userCourseService.ConflictsCountChanged -= OnConflictsChanged;
    }

    /// <summary>
    /// Uses the cached server list when present, otherwise tries the server, and falls back to
    /// local courses if that fails too. After the courses are displayed, it raises a conflict
    /// notification if the sync service reports conflicts.
    /// </summary>
    public override async Task LoadPageAsync()
    {
        // Reset on every load, so a successful fetch after an earlier fallback goes back to author
        // categories.
        _showLocalContent = false;

        // avoid reloading when the page is revisited
        _courses ??= await GetCoursesFromServerAsync();

        // Null here means the server request just failed and nothing was cached by an earlier
        // success.
        if (_courses == null)
        {
            _showLocalContent = true;

            // read local courses
            var localCourses = await GetLocalCoursesAsync();
            DisplayCourses(localCourses);
        }
        else
        {
            DisplayCourses(_courses);
        }

        // Also runs when the courses came from the cache, so revisiting the page re-checks for
        // conflicts.
        if (await _userCourseService.HasConflictsAsync())
        {
            ConflictNotification = NotificationToast.CourseConflict(_conflictResolver.ResolveConflictsAsync);
        }
    }

    /// <summary>
    /// Puts NoContent into its loading state, requests the list with an 8 second timeout, and
    /// reports the outcome to NoContent. It returns null on failure; on success it refreshes the
    /// local cache before returning the list.
    /// </summary>
    private async Task<List<CourseModel>> GetCoursesFromServerAsync()
    {
        NoContent.Loading(38);

        // Started before the request so both run at once. The total wait is the longer of the two:
        // a 200 ms reply still waits 500 ms, while a 900 ms reply waits 900 ms.
        var delayTask = Task.Delay(500);

        // The token fires after 8 seconds and is passed to the request.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(8));
        var response = await _apiClient.GetAsync<List<CourseModel>>(
            "api/courses/get",
            JsonContext.Default.ListCourseModel,
            cts.Token);

        await delayTask;

        // Runs on success and failure alike, and gives NoContent the refresh command along with
        // the result.
        NoContent.Set(response.Result, RefreshCommand, false);

        if (!response.IsSuccess)
        {
            return null;
        }

        // Only updates local rows that already exist; see UpdateLocalCacheAsync.
        await UpdateLocalCacheAsync(response.Content);
        return response.Content;
    }

    /// <summary>
    /// Reads the courses linked to the current user in two steps: first their course ids from
    /// UserCourses, then the matching Courses rows. Any exception produces an empty list.
    /// </summary>
    private async Task<List<CourseModel>> GetLocalCoursesAsync()
    {
        return await LocalDBContext.ReadAsync<List<CourseModel>>(async db =>
        {
            try
            {
                var userId = _authorizationService.GetUserId();

                var userCoursesIds = await db.UserCourses
                    .AsNoTracking()
                    .Where(c => c.UserId == userId)
                    .Select(c => c.CourseId)
                    .ToListAsync();

                // The in-memory id list in Contains is turned by EF Core into an IN filter on Id.
                return await db.Courses
                    .AsNoTracking()
                    .Where(c => userCoursesIds.Contains(c.Id))
                    .ToListAsync();
            }
            catch
            {
                // An empty result leads DisplayCourses to set NothingToDisplay, without the
                // empty-course message, because local mode is active.
                return [];
            }
        });
    }

    /// <summary>
    /// On an empty list it only switches to the empty state and returns before clearing, so
    /// PartnerCourses keeps what it held. Otherwise it rebuilds the categories from the given
    /// courses and sorts them.
    /// </summary>
    private void DisplayCourses(List<CourseModel> courses)
    {
        if (courses.Count == 0)
        {
            NothingToDisplay = true;

            // In local mode NoContent keeps the state set by the failed server request.
            if(!_showLocalContent)
            {
                NoContent.EmptyCoursePresenter();
            }

            return;
        }

        NothingToDisplay = false;
        // Categories are rebuilt from scratch; RenrozaCourses is not touched here.
        PartnerCourses.Clear();

        foreach (var course in courses)
        {
            AddToView(course);
        }

        // Sorting runs once after all courses are added, rather than once per insertion.
        SortCourses();
    }

    /// <summary>
    /// Builds a view model for one course and appends it to its category, creating the category on
    /// first use. It does not sort, so courses added through upload land at the end.
    /// </summary>
    private void AddToView(CourseModel course)
    {
        // If the user is an admin, they can see all courses
        // If the user is not an admin, they can only see courses that are released
        if (DateTime.UtcNow < course.ReleaseDateUtc && !IsAdminMode)
            return;

        var viewModel = MakeCourseViewModel(course);

        // In local mode every course goes into one category. For example, three courses by two
        // authors give one category instead of two.
        var categoryName = _showLocalContent ? Shared.Courses_LocalCourses : course.Author;
        var category = PartnerCourses.FirstOrDefault(c => c.Name == categoryName);

        if (category == null)
        {
            category = new CourseCategoryViewModel(categoryName);
            PartnerCourses.Add(category);
        }

        category.Courses.Add(viewModel);
    }

    private void RemoveFromView(CourseViewModel course)
    {
        // Looks up the category by the course's author, and drops the category once its last
        // course is removed.
        var category = PartnerCourses.FirstOrDefault(c => c.Name == course.Author);
        if (category == null) return;

        category.Courses.Remove(course);

        if (category.Courses.Count == 0)
            PartnerCourses.Remove(category);
    }

    private CourseViewModel MakeCourseViewModel(CourseModel course)
    {
        // Access is checked per course when the view model is built and is not refreshed
        // afterwards.
        bool hasAccess = _authorizationService.CanAccessFile(course.Id);
        return new CourseViewModel(course, this, hasAccess, IsAdminMode);
    }

    /// <summary>
    /// Replaces each category's collection with a copy ordered by ascending release date, then
    /// orders the categories by name using the Sort extension on PartnerCourses.
    /// </summary>
    private void SortCourses()
    {
        foreach (var category in PartnerCourses)
        {
            category.Courses = new ObservableCollection<CourseViewModel>(
                category.Courses.OrderBy(c => c.Model.ReleaseDateUtc));
        }

        PartnerCourses.Sort(c => c.Name);
    }

    /// <summary>
    /// A positive count keeps any existing notification instead of building a new one, so counts of
    /// 3 and then 2 reuse the same banner. A count of zero or less removes it.
    /// </summary>
    private void OnConflictsChanged(int count)
    {
        if (count > 0)
        {
            ConflictNotification ??= NotificationToast.CourseConflict(_conflictResolver.ResolveConflictsAsync);
        }
        else
        {
            ConflictNotification = null;
        }
    }

    private void OpenCourseLink(object parameter)
    {
        if(parameter is CourseViewModel courseViewModel)
        {
            UriService.LaunchUri(courseViewModel.Model.Link);
        }
    }

    /// <summary>
    /// The file service reports whether the opened course must be saved, and only then is its model
    /// written to the local database.
    /// </summary>
    private async Task OpenCourseAsync(object parameter)
    {
        if (parameter is not CourseViewModel course)
            return;

        bool isSaveRequired = await _openFileService.OpenCourseAsync(course);

        if(!isSaveRequired)
            return;

        await CacheCourseAsync(course.Model);
    }

    /// <summary>
    /// Inserts or overwrites the course row matching the model's Id, queued on the local database
    /// context. Exceptions are swallowed, so a failed write leaves the cache as it was.
    /// </summary>
    private async Task CacheCourseAsync(CourseModel course)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            try
            {
                var courseEntry = await db.Courses.FindAsync(course.Id);

                if (courseEntry == null)
                {
                    await db.Courses.AddAsync(course);
                }
                else
                {
                    // Copies the model's values onto the tracked row so that SaveChangesAsync
                    // writes them as an update.
                    db.Entry(courseEntry).CurrentValues.SetValues(course);
                }

                await db.SaveChangesAsync();
            }
            catch { /**/ }
        });
    }

    /// <summary>
    /// For each course already in the local database, copies the matching server values onto it.
    /// Server courses with no local row are not added, and local rows missing from the server list
    /// are left unchanged. Exceptions are swallowed.
    /// </summary>
    private async Task UpdateLocalCacheAsync(List<CourseModel> courses)
    {
        await LocalDBContext.QueueAsync(async (db) =>
        {
            try
            {
                var coursesEntries = await db.Courses.ToListAsync();

                foreach (var local in coursesEntries)
                {
                    var course = courses.FirstOrDefault(c => c.Id == local.Id);

                    if (course != null)
                    {
                        db.Entry(local).CurrentValues.SetValues(course);
                    }
                }

                await db.SaveChangesAsync();
            }
            catch(Exception) { /**/ }
        });
    }

    private async Task DeleteCourseAsync(object parameter)
    {
        if (parameter is not CourseViewModel viewModel)
            return;

        // Ended explicitly right after the request, so the loading state clears before the toast
        // and view updates.
        using var scope = IoC.LoadingService.Load();
        var response = await _apiClient.DeleteAsync(ApiRoutes.DeleteCourseUrl(viewModel.CourseId));
        scope.Dispose();

        if (response.IsSuccess)
        {
            _toastManager.Success("Course deleted successfully.", 2);

            RemoveFromView(viewModel);

            if (_courses != null)
            {
                // Removes only the first match found from the end, then stops.
                for (int i = _courses.Count - 1; i >= 0; i--)
                {
                    if (_courses[i].Id == viewModel.CourseId)
                    {
                        _courses.RemoveAt(i);
                        break;
                    }
                }

                // The empty state is only set when the server list is cached; in local mode it is
                // not checked here.
                if (_courses.Count == 0)
                {
                    NoContent.EmptyCoursePresenter();
                    NothingToDisplay = true;
                }
            }
        }
        else
        {
            NotificationHelpers.Notify(response);
        }
    }

    /// <summary>
    /// Opens an empty upload form. On success it adds the returned course to the cache and the view
    /// and hides the empty state; on cancel or failure nothing changes.
    /// </summary>
    private async Task UploadCourseAsync()
    {
        var form = new UploadCourseViewModel(_dialogManager);
        var course = await InternalUploadAsync(form, "api/courses/upload");

        if (course != null)
        {
            _toastManager.Success("Course uploaded successfully");

            _courses?.Add(course);
            AddToView(course);
            // Needed because the list may have been empty, with NoContent showing, before this
            // upload.
            NoContent.IsVisible = false;
            NothingToDisplay = false;
        }
    }

    /// <summary>
    /// Opens the form pre-filled from the selected course. On success it updates that view model in
    /// place and swaps the new model into the cached list at the same index.
    /// </summary>
    private async Task UpdateCourseAsync(object parameter)
    {
        if (parameter is not CourseViewModel viewModel)
            return;

        var form = new UploadCourseViewModel(viewModel.Model, _dialogManager);
        var course = await InternalUploadAsync(form, "api/courses/update");

        if (course != null)
        {
            _toastManager.Success("Course updated successfully");
            viewModel.SetValues(course);

            var oldModel = _courses?.FirstOrDefault(c => c.Id == course.Id);
            if (oldModel != null)
            {
                int index = _courses.IndexOf(oldModel);
                _courses[index] = course;
            }
        }
    }

    /// <summary>
    /// Shows the dialog and, while it is open, fetches the author list for the form. It returns
    /// null if the user cancels or the server rejects the post. Otherwise it posts a multipart form
    /// and returns the course the server sends back.
    /// </summary>
    private async Task<CourseModel> InternalUploadAsync(UploadCourseViewModel form, string url)
    {
        var content = new DialogViewModel { Content = form, Title = form.DialogTitle };

        // Not awaited yet, so the authors request runs while the user fills in the dialog.
        Task<bool> dialogTask = _dialogManager.ShowAsync(content);

        var authorsResponse = await _apiClient.GetAsync(
            "api/courses/get-authors", JsonContext.Default.ListString);

        // On failure the form simply keeps whatever author list it had.
        if (authorsResponse.IsSuccess)
        {
            form.Authors = authorsResponse.Content;
        }

        if (!await dialogTask)
        {
            return null;
        }

        // The loading scope covers building the form and the post, and ends when the method
        // returns.
        using var _ = IoC.LoadingService.Load();

        var course = form.GetCourse();
        var filePath = form.GetFilePath(_authorizationService.GetUserId());

        // Disposing the multipart content also disposes its parts, including the file stream
        // opened below.
        using var httpForm = new MultipartFormDataContent();

        // The file part is only sent when a path is given, so an update without a new file sends
        // metadata alone.
        if (!string.IsNullOrEmpty(filePath))
        {
            var fileContent = new StreamContent(File.OpenRead(filePath));
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            httpForm.Add(fileContent, "file", Path.GetFileName(filePath));
        }

        // The course is serialized with the source-generated JSON context and sent as a text/plain
        // part named metadata.
        var metadataContent = new StringContent(
            JsonSerializer.Serialize(course, JsonContext.Default.CourseModel),
            Encoding.UTF8,
            "text/plain");

        httpForm.Add(metadataContent, "metadata");

        var response = await _apiClient.PostAsync(
            url, JsonContext.Default.CourseModel, httpForm);

        if (response.IsSuccess)
        {
            return response.Content;
        }
        else
        {
            // Failures are reported to the user here, so callers only need to check for null.
            NotificationHelpers.Notify(response);
            return null;
        }
    }
}

/// <summary>
/// Design-time presenter with an admin view, dummy commands, a sample conflict banner and filled
/// course categories.
/// </summary>
public class DesignCoursePresenterViewModel : CoursePresenterViewModel
{
    public DesignCoursePresenterViewModel()
    {
        // A sample warning banner whose primary action does nothing.
        ConflictNotification = new NotificationToast(
            NotificationCardType.Warning,
            Core.Localization.Notifications.Conflict_Generic_Title,
            Core.Localization.Notifications.Conflict_Course_Message)
            .WithPrimaryAction(Core.Localization.Notifications.Conflict_CTA_Primary, () => { });

        IsAdminMode = true;
        OpenCourseCommand = new DummyCommand();
        UpdateCourseCommand = new DummyCommand();
        DeleteCourseCommand = new DummyCommand();
        UploadCourseCommand = new DummyCommand();
        OpenCourseLinkCommand = new DummyCommand();
        RefreshCommand = new DummyCommand();

        // Sample data for the one category that the loading code never fills.
        RenrozaCourses = new("Renroza")
        {
            Courses =
            [
                new()
                {
                    Name = "Kurd Grooves",
                    LessonsCountString = "102 lessons",
                    Host = this
                },
                new()
                {
                    Name = "Amara Grooves",
                    LessonsCountString = "87 lessons",
                    HasAccess = true,
                    Host = this
                },
                new()
                {
                    Name = "Beatles melodies",
                    LessonsCountString = "60 lessons",
                    Host = this
                },
                new()
                {
                    Name = "Beatles melodies",
                    LessonsCountString = "60 lessons",
                    Host = this
                },
                new()
                {
                    Name = "Beatles melodies",
                    LessonsCountString = "60 lessons",
                    Host = this
                },
        ],
        };

        PartnerCourses =
        [
            new DesignCourseCategoryViewModel(),
            new CourseCategoryViewModel("Sam Rivers School")
            {
                Courses =
                [
                    new()
                    {
                        Name = "Handpan Fundamentals - Pattern Library",
                        LessonsCountString = "12 lessons",
                        Host = this
                    },
                    new()
                    {
                        Name = "Handpan Fundamentals - Playalongs",
                        LessonsCountString = "12 lessons",
                        HasAccess = true,
                        Host = this
                    },
                    new()
                    {
                        Name = "Beatles melodies",
                        LessonsCountString = "60 lessons",
                        Host = this
                    },
            ],
            },
            new("Renroza")
            {
                Courses =
                [
                    new()
                    {
                        Name = "Kurd Grooves",
                        LessonsCountString = "102 lessons",
                        Host = this
                    },
                    new()
                    {
                        Name = "Amara Grooves",
                        LessonsCountString = "87 lessons",
                        HasAccess = true,
                        Host = this
                    },
                    new()
                    {
                        Name = "Beatles melodies",
                        LessonsCountString = "60 lessons",
                        Host = this
                    },
                    new()
                    {
                        Name = "Beatles melodies",
                        LessonsCountString = "60 lessons",
                        Host = this
                    },
                    new()
                    {
                        Name = "Beatles melodies",
                        LessonsCountString = "60 lessons",
                        Host = this
                    },
            ],
            },
        ];
    }
}

/// <summary>
/// Design-time variant with NoContent in its loading state and a single local-courses category.
/// </summary>
public class DesignCoursePresenterViewModel_Loading : DesignCoursePresenterViewModel
{
    public DesignCoursePresenterViewModel_Loading()
    {
        // Same loading call as GetCoursesFromServerAsync, so the designer shows the same state.
        NoContent.Loading(38);

        PartnerCourses =
        [
            new(Shared.Courses_LocalCourses)
            {
                Courses =
                        [
                            new()
                            {
                                Name = "Handpan Fundamentals - Pattern Library",
                                LessonsCountString = "12 lessons",
                                Host = this
                            },
                            new()
                            {
                                Name = "Handpan Fundamentals - Playalongs",
                                LessonsCountString = "12 lessons",
                                HasAccess = true,
                                Host = this
                            },
                            new()
                            {
                                Name = "Amara Grooves",
                                LessonsCountString = "87 lessons",
                                HasAccess = true,
                                Host = this
                            },
            ],
            },
        ];
    }
}
