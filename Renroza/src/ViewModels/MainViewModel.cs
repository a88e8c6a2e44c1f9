using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.Services.TabLibrary;

namespace Renroza.ViewModels;

/// <summary>
/// The main window: it shows one of the three main contents (the login screens, Home, or one of
/// the open editors), opens files in editors (IOpenFileService), closes them with the offer to
/// save, answers the navigation requests, shows the premium and promotion banners, and closes the
/// app through the shutdown manager.
/// </summary>
public class MainViewModel : BaseViewModel, IOpenFileService
{
    private readonly UserManager _userManager = null!;
    private readonly Func<MainContent, MainContentViewModel> _getContent = null!;
    private readonly Func<IAppShutdownManager> _getShutdownManager = null!;
    private readonly IDialogManager _dialogManager = null!;
    private readonly ToastManager _toastManager = null!;
    private readonly ILoadingService _loadingService = null!;
    private readonly SyncEngine _fileSync = null!;
    private readonly IUserCourseSyncService _courseSync = null!;
    private readonly ILibraryService _libraryService = null!;
    private readonly IAuthorizationService _authorizationService = null!;
    private readonly IPremiumService _premiumService = null!;
    private readonly DismissService _dismissService = null!;
    private readonly AutoSaveService _autoSaveService = null!;

    protected HomeViewModel? _home;
    private AuthenticationViewModel? _authentication;
    /// <summary>
    /// The editor that was activated last, deactivated when another content is shown.
    /// </summary>
    private TablatureEditorViewModel? _activeEditor;
    private string? _promotionName;

    #region Properties

    private MainContentViewModel? _content;
    public MainContentViewModel? Content
    {
        get => _content;
        set => Set(ref _content, value);
    }

    public ObservableCollection<TablatureEditorViewModel> OpenEditors { get; } = new();

    private TablatureEditorViewModel? _selectedEditor;
    public TablatureEditorViewModel? SelectedEditor
    {
        get => _selectedEditor;
        set => Set(ref _selectedEditor, value);
    }

    private bool _homeItemSelected;
    public bool HomeItemSelected
    {
        get => _homeItemSelected;
        set => Set(ref _homeItemSelected, value);
    }

    /// <summary>
    /// The bar with Home, the open files and the premium button; hidden on the login screens.
    /// </summary>
    private bool _showTitleBar;
    public bool ShowTitleBar
    {
        get => _showTitleBar;
        set => Set(ref _showTitleBar, value);
    }

    /// <summary>
    /// The premium button's text: the trial offer, or the upgrade when no trial is left; empty
    /// (hidden) for a premium account.
    /// </summary>
    private string _premiumText = string.Empty;
    public string PremiumText
    {
        get => _premiumText;
        set => Set(ref _premiumText, value);
    }

    /// <summary>
    /// The promotion banner's text; empty (hidden) when there is no promotion or it was closed.
    /// </summary>
    private string _promotionText = string.Empty;
    public string PromotionText
    {
        get => _promotionText;
        set => Set(ref _promotionText, value);
    }

    public ToastManager ToastManager => _toastManager;
    public ILoadingService LoadingService => _loadingService;

    private ICommand _createNewCommand = null!;
    public ICommand CreateNewCommand
    {
        get => _createNewCommand;
        set => Set(ref _createNewCommand, value);
    }

    private ICommand _closeTablatureCommand = null!;
    public ICommand CloseTablatureCommand
    {
        get => _closeTablatureCommand;
        set => Set(ref _closeTablatureCommand, value);
    }

    private ICommand _homeCommand = null!;
    public ICommand HomeCommand
    {
        get => _homeCommand;
        set => Set(ref _homeCommand, value);
    }

    private ICommand _premiumCommand = null!;
    public ICommand PremiumCommand
    {
        get => _premiumCommand;
        set => Set(ref _premiumCommand, value);
    }

    private ICommand _closePromotionCommand = null!;
    public ICommand ClosePromotionCommand
    {
        get => _closePromotionCommand;
        set => Set(ref _closePromotionCommand, value);
    }

    private ICommand _getPromotionCommand = null!;
    public ICommand GetPromotionCommand
    {
        get => _getPromotionCommand;
        set => Set(ref _getPromotionCommand, value);
    }

    #endregion

    #region Constructors

    // Design constructor.
    public MainViewModel()
    {
    }

    public MainViewModel(
        UserManager userManager,
        Func<MainContent, MainContentViewModel> getContent,
        Func<IAppShutdownManager> getShutdownManager,
        IDialogManager dialogManager,
        ToastManager toastManager,
        ILoadingService loadingService,
        SyncEngine fileSync,
        IUserCourseSyncService courseSync,
        ILibraryService libraryService,
        IAuthorizationService authorizationService,
        IPremiumService premiumService,
        DismissService dismissService,
        AutoSaveService autoSaveService)
    {
        _userManager = userManager;
        _getContent = getContent;
        _getShutdownManager = getShutdownManager;
        _dialogManager = dialogManager;
        _toastManager = toastManager;
        _loadingService = loadingService;
        _fileSync = fileSync;
        _courseSync = courseSync;
        _libraryService = libraryService;
        _authorizationService = authorizationService;
        _premiumService = premiumService;
        _dismissService = dismissService;
        _autoSaveService = autoSaveService;

        CreateNewCommand = new AsyncCommand(CreateNewFileAsync);
        CloseTablatureCommand = new AsyncCommand(CloseTablatureAsync);
        HomeCommand = new AsyncCommand(GoHomeAsync);
        PremiumCommand = new AsyncCommand(_premiumService.SeePremiumPlansOrTrialAsync);
        ClosePromotionCommand = new AsyncCommand(ClosePromotionAsync);
        GetPromotionCommand = new AsyncCommand(_premiumService.SeePremiumPlansAsync);

        // A file picked in the bar of open files is shown; Home is shown through ShowHomePage.
        AddValueChangedHandler(nameof(SelectedEditor), OnSelectedEditorChanged);
    }

    #endregion

    #region Start and session

    /// <summary>
    /// Registers the navigation and the session handlers, then resumes the stored session: a
    /// session opens Home (through LoggedIn), no session the login screen.
    /// </summary>
    public async Task StartAppAsync()
    {
        NavigationService.HandleNavigation(NavigateAsync);

        _userManager.LoggedIn += OnLoggedInAsync;
        _userManager.LoggedOut += OnLoggedOutAsync;
        _userManager.UserUpdated += OnUserUpdatedAsync;

        await _userManager.InitializeAsync();

        if (!_userManager.HasLoggedInUser)
            ShowAuthentication();
    }

    private async Task OnLoggedInAsync(UserModel user)
    {
        _authentication?.Dispose();
        _authentication = null;

        // Home reads the user when it is built, so it is built for each session.
        _home?.Dispose();
        _home = (HomeViewModel)_getContent(MainContent.Home);
        await _home.SetPageAsync(HomePage.MyTabs);
        ShowHomePage();

        UpdatePremiumText();
        await ShowPromotionAsync();

        // The copies of unsaved files that a former session left are offered back.
        await _autoSaveService.RecoverAsync((panFile, item) =>
            OpenEditorAsync(item.ToFileInfo(panFile.AccessToken), panFile.Content));
    }

    /// <summary>
    /// The session ended: its files are closed and the login screen comes back.
    /// </summary>
    private async Task OnLoggedOutAsync()
    {
        foreach (var editor in OpenEditors.ToList())
            await CloseEditorAsync(editor);

        _home?.Dispose();
        _home = null;
        PremiumText = string.Empty;
        PromotionText = string.Empty;

        ShowAuthentication();
    }

    private Task OnUserUpdatedAsync(UserUpdatedArgs args)
    {
        UpdatePremiumText();
        if (_userManager.IsAccountActive)
            PromotionText = string.Empty;
        return Task.CompletedTask;
    }

    #endregion

    #region Contents and navigation

    private AuthenticationViewModel ShowAuthentication()
    {
        _authentication ??= (AuthenticationViewModel)_getContent(MainContent.Authentication);

        SelectedEditor = null;
        HomeItemSelected = false;
        ShowTitleBar = false;
        Content = _authentication;
        return _authentication;
    }

    protected void ShowHomePage()
    {
        SelectedEditor = null;
        HomeItemSelected = true;
        ShowTitleBar = true;
        Content = _home;
    }

    private async Task GoHomeAsync()
    {
        ShowHomePage();
        // The page shown again catches up with what the editors changed.
        if (_home != null)
            await _home.ReactivateAsync();
    }

    private void OnSelectedEditorChanged()
    {
        _activeEditor?.Deactivate();
        _activeEditor = SelectedEditor;

        if (SelectedEditor == null)
            return;

        HomeItemSelected = false;
        ShowTitleBar = true;
        Content = SelectedEditor;
        SelectedEditor.Activate();
    }

    /// <summary>
    /// The navigation requests of the pages: the library and the handpans are pages of Home, the
    /// other pages are the login screens. Returns the page shown.
    /// </summary>
    private async Task<BaseViewModel> NavigateAsync(AppPage page)
    {
        switch (page)
        {
            case AppPage.TabLibrary:
                return await ShowHomePageAsync(HomePage.Explore);

            case AppPage.HandpanCollection:
                return await ShowHomePageAsync(HomePage.Handpans);

            default:
                var authentication = ShowAuthentication();
                authentication.SetPage(page);
                return authentication.CurrentPage;
        }
    }

    private async Task<BaseViewModel> ShowHomePageAsync(HomePage page)
    {
        ShowHomePage();
        await _home!.SetPageAsync(page);
        return _home.CurrentPage;
    }

    #endregion

    #region Premium

    private void UpdatePremiumText()
    {
        var user = _userManager.User;
        if (user == null || _userManager.IsAccountActive)
            PremiumText = string.Empty;
        else if (user.TrialDays > 0)
            PremiumText = string.Format(UserAccount.SideMenu_StartTrial, user.TrialDays);
        else
            PremiumText = Pricing.UpgradeToPremium;
    }

    /// <summary>
    /// A running promotion is shown to accounts without premium, unless its banner was closed.
    /// </summary>
    private async Task ShowPromotionAsync()
    {
        PromotionText = string.Empty;
        if (_userManager.IsAccountActive)
            return;

        var result = await _premiumService.GetPricingTableAsync();
        if (!result.IsSuccess || result.Content is not { HasDiscount: true } table || string.IsNullOrEmpty(table.PromotionText))
            return;

        // An expired discount is no longer offered.
        if (table.DiscountExpirationDate is not null && DateTime.UtcNow >= table.DiscountExpirationDate)
            return;

        if (await _dismissService.IsDissmissedAsync(table.PromotionName))
            return;

        _promotionName = table.PromotionName;
        PromotionText = table.PromotionText;
    }

    private async Task ClosePromotionAsync()
    {
        PromotionText = string.Empty;
        await _dismissService.DismissAsync(_promotionName!);
    }

    #endregion

    #region Open files (IOpenFileService)

    public async Task CreateNewFileAsync()
    {
        var fileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.New,
            FileName = Common.Untitled,
            Access = TablatureWritePermission.CanAlwaysEdit,
        };
        await OpenEditorAsync(fileInfo, null);
    }

    public async Task OpenLocalFileAsync(LocalFileViewModel localFile)
    {
        var open = FindEditor(OpenFileSource.LocalFile, localFile.Id);
        if (open != null)
        {
            SelectedEditor = open;
            return;
        }

        var result = _fileSync.OpenFile(localFile.Id);
        if (!result.IsSuccess)
        {
            result.NotifyAndReport();
            return;
        }

        var panFile = result.Value;
        var fileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.LocalFile,
            RelevantId = localFile.Id,
            FolderId = localFile.FolderId,
            FileName = localFile.Name,
            AccessToken = panFile.AccessToken,
            // A personal file is the user's own; a file bound to a course needs that course.
            Access = panFile.AccessToken == PanFile.DefaultAccessToken || _authorizationService.CanAccessFile(panFile.AccessToken)
                ? TablatureWritePermission.CanAlwaysEdit
                : TablatureWritePermission.CanNeverEdit,
        };

        if (await OpenEditorAsync(fileInfo, panFile.Content) != null)
            await _fileSync.UpdateLastActivityAsync(localFile.Id);
    }

    public async Task<TablatureEditorViewModel?> OpenTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree)
    {
        var open = FindEditor(OpenFileSource.TabLibrary, tablatureId);
        if (open != null)
        {
            SelectedEditor = open;
            return open;
        }

        return await OpenTabLibraryFileAsync(tablatureId, fileName, isFree, null);
    }

    /// <summary>
    /// Opens a submitted tablature with what the review needs (the editor's online tab offers the
    /// decision).
    /// </summary>
    public async Task ReviewTabLibraryFileAsync(TablatureSubmittedNotification notification, Guid notificationId)
    {
        var reviewData = new PendingReviewData { Notification = notification, NotificationId = notificationId };
        await OpenTabLibraryFileAsync(notification.TablatureId, notification.GetTablatureName(), null, reviewData);
    }

    /// <summary>
    /// A library tablature opens read-only without premium (the editor offers premium); a paid
    /// one needs premium to open at all.
    /// </summary>
    private async Task<TablatureEditorViewModel?> OpenTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree, PendingReviewData? reviewData)
    {
        if (isFree == false && !_authorizationService.HasPremium())
        {
            _toastManager.NeedPremium_TabLibraryFile();
            return null;
        }

        PublishedTablatureDto tablature;
        PanFile? panFile;
        using (_loadingService.Load())
        {
            var tablatureResult = await _libraryService.GetTablatureAsync(tablatureId);
            if (!tablatureResult.IsSuccess || tablatureResult.Content == null)
            {
                tablatureResult.Notify();
                return null;
            }

            tablature = tablatureResult.Content;
            panFile = await DownloadTabLibraryFileAsync(tablatureId);
            if (panFile == null)
                return null;
        }

        var fileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.TabLibrary,
            RelevantId = tablatureId,
            FileName = fileName,
            AccessToken = panFile.AccessToken,
            Access = TablatureWritePermission.CanEditIfPremium,
            PublishedTablature = tablature,
            ReviewData = reviewData,
        };
        return await OpenEditorAsync(fileInfo, panFile.Content);
    }

    /// <summary>
    /// Copies a library tablature into the user's files (folderId null: the default folder).
    /// </summary>
    public async Task<bool> DownloadTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree, string folderId)
    {
        if (isFree == false && !_authorizationService.HasPremium())
        {
            _toastManager.NeedPremium_TabLibraryFile();
            return false;
        }

        using (_loadingService.Load())
        {
            var panFile = await DownloadTabLibraryFileAsync(tablatureId);
            if (panFile == null)
                return false;

            var metadata = await _fileSync.SaveNewFileAsync(panFile, fileName, folderId);
            if (metadata == null)
            {
                _toastManager.Error(Core.Localization.Notifications.SaveFile_Fail);
                return false;
            }
        }

        _toastManager.Success(Core.Localization.Notifications.SaveFile_Success);
        return true;
    }

    private async Task<PanFile?> DownloadTabLibraryFileAsync(string tablatureId)
    {
        var bytes = await _libraryService.DownloadBytesAsync(tablatureId, notify: true);
        if (bytes == null)
            return null;

        var result = PanFileReader.ReadFromBytes(bytes);
        if (!result.IsSuccess)
        {
            result.NotifyAndReport();
            return null;
        }
        return result.Value;
    }

    /// <summary>
    /// True when the course is shown (opened now or already open).
    /// </summary>
    public async Task<bool> OpenCourseAsync(string courseId, string fileName, TablatureWritePermission writePermission)
    {
        var open = FindEditor(OpenFileSource.Course, courseId);
        if (open != null)
        {
            SelectedEditor = open;
            return true;
        }

        PanFile? panFile;
        using (_loadingService.Load())
            panFile = await _courseSync.OpenCourseAsync(courseId);
        if (panFile == null)
            return false;

        var fileInfo = new OpenFileInfo
        {
            FileSource = OpenFileSource.Course,
            RelevantId = courseId,
            FileName = fileName,
            AccessToken = panFile.AccessToken,
            Access = writePermission,
        };
        return await OpenEditorAsync(fileInfo, panFile.Content) != null;
    }

    private TablatureEditorViewModel? FindEditor(OpenFileSource source, string relevantId)
    {
        return OpenEditors.FirstOrDefault(e => e.FileInfo.FileSource == source && e.FileInfo.RelevantId == relevantId);
    }

    /// <summary>
    /// A new editor for the file, shown and autosaved; null when the content cannot be shown (or
    /// a new file's first handpan was not chosen).
    /// </summary>
    private async Task<TablatureEditorViewModel?> OpenEditorAsync(OpenFileInfo fileInfo, IPanFileContent? content)
    {
        var editor = (TablatureEditorViewModel)_getContent(MainContent.TablatureEditor);
        fileInfo.SetAccess(_userManager.IsAccountActive);
        editor.FileInfo = fileInfo;

        if (!await editor.InitializeAsync(content))
        {
            editor.Dispose();
            return null;
        }

        OpenEditors.Add(editor);
        SelectedEditor = editor;
        return editor;
    }

    #endregion

    #region Close files

    private async Task CloseTablatureAsync(object? parameter)
    {
        if (parameter is not TablatureEditorViewModel editor)
            return;

        if (!await SaveBeforeCloseAsync([editor], MyTabs.Dialog_SaveFile_Message))
            return;

        await CloseEditorAsync(editor);
    }

    /// <summary>
    /// Before the app closes (or the user signs out): the files with unsaved changes are offered
    /// for saving. False when the user cancels or a save did not happen.
    /// </summary>
    public async Task<bool> CanCloseOpenFilesAsync(bool logout)
    {
        var text = logout ? MyTabs.Dialog_SaveFile_Message_Multi_Logout : MyTabs.Dialog_SaveFile_Message_Multi_CloseApp;
        return await SaveBeforeCloseAsync(OpenEditors.ToList(), text);
    }

    /// <summary>
    /// Lists the files with unsaved changes (SaveFileViewModel) and saves the ones left checked.
    /// </summary>
    private async Task<bool> SaveBeforeCloseAsync(List<TablatureEditorViewModel> editors, string text)
    {
        var unsaved = editors.Where(e => e.FileInfo.HasUnsavedChanges()).ToList();
        if (unsaved.Count == 0)
            return true;

        var items = unsaved.Select(e => new SaveItem
        {
            OpenFileId = e.FileInfo.Id,
            Name = e.FileInfo.FileName,
            Scale = e.GetScalesString(),
            Icon = e.FileInfo.IsCourse ? "graduation-cap" : e.BundleManager.Bundle != null ? "list-music" : "file",
        }).ToList();
        var content = new SaveFileViewModel(items, text);
        var dialog = new DialogViewModel
        {
            Title = MyTabs.Dialog_SaveFile_Title,
            Content = content,
        };

        if (!await _dialogManager.ShowAsync(dialog))
            return false;

        foreach (var item in content.Items.Where(i => i.Save))
        {
            var editor = unsaved.First(e => e.FileInfo.Id == item.OpenFileId);
            // A failed save keeps the file dirty, so it is not closed.
            if (!await editor.File.SaveCoreAsync(notify: true) || editor.FileInfo.HasUnsavedChanges())
                return false;
        }
        return true;
    }

    private async Task CloseEditorAsync(TablatureEditorViewModel editor)
    {
        var wasShown = Content == editor;
        var index = OpenEditors.IndexOf(editor);
        OpenEditors.Remove(editor);

        if (wasShown)
        {
            // The neighbour of a closed file is shown, Home after the last one.
            if (OpenEditors.Count == 0)
                await GoHomeAsync();
            else
                SelectedEditor = OpenEditors[Math.Clamp(index, 0, OpenEditors.Count - 1)];
        }

        editor.Dispose();
    }

    #endregion

    #region App close

    /// <summary>
    /// When the window closes: the open files are offered for saving, then the app shuts down in
    /// order (syncs stopped, pending changes pushed). False when the user keeps the app open.
    /// </summary>
    public async Task<bool> CloseAppAsync()
    {
        var shutdownManager = _getShutdownManager();
        if (!await shutdownManager.CanCloseAsync())
            return false;

        await shutdownManager.ShutdownAsync();
        return true;
    }

    #endregion
}
