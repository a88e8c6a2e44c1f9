/*
 * Drives the placeholder a page shows in place of its list. Every named state goes through the
 * private Show, which ends loading, replaces the icon, both texts and both buttons, and makes the
 * placeholder visible. Loading reuses Show to clear the content and then turns the spinner on, and
 * Hide turns both flags off. Set maps an ApiRequestResult to the matching state, so a caller can
 * call Loading before a request and Set with the result after it, as SubmissionHistoryViewModel
 * does.
 */
using System.Windows.Input;
using Renroza.Localization;
using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// The placeholder a page shows instead of its list: loading, an empty state or a load error,
/// with up to two actions. Each state method makes it visible; Hide hides it.
/// </summary>
public class NoContentViewModel : BaseViewModel
{
    private bool _isVisible;
    public bool IsVisible
    {
        get => _isVisible;
        set => Set(ref _isVisible, value);
    }

    private bool _isLoading;
    public bool IsLoading
    {
        get => _isLoading;
        set => Set(ref _isLoading, value);
    }

    /// <summary>
    /// Same value as Loading's default size, so the spinner has this size until Loading is first
    /// called.
    /// </summary>
    private double _spinnerSize = 38;
    public double SpinnerSize
    {
        get => _spinnerSize;
        set => Set(ref _spinnerSize, value);
    }

    private string _icon = "";
    public string Icon
    {
        get => _icon;
        set => Set(ref _icon, value);
    }

    private string _title = "";
    public string Title
    {
        get => _title;
        set => Set(ref _title, value);
    }

    private string _message = "";
    public string Message
    {
        get => _message;
        set => Set(ref _message, value);
    }

    private string? _buttonText;
    public string? ButtonText
    {
        get => _buttonText;
        set => Set(ref _buttonText, value);
    }

    private ICommand? _buttonCommand;
    public ICommand? ButtonCommand
    {
        get => _buttonCommand;
        set
        {
            // HasButton depends only on the command, so its notice is raised here; ButtonText
            // alone never makes the button appear.
            if (Set(ref _buttonCommand, value))
                OnPropertyChanged(nameof(HasButton));
        }
    }

    /// <summary>
    /// Text with a null command gives no button, and a command with null text still counts as a
    /// button.
    /// </summary>
    public bool HasButton => ButtonCommand != null;

    private string? _secondaryButtonText;
    public string? SecondaryButtonText
    {
        get => _secondaryButtonText;
        set => Set(ref _secondaryButtonText, value);
    }

    private ICommand? _secondaryButtonCommand;
    public ICommand? SecondaryButtonCommand
    {
        get => _secondaryButtonCommand;
        set
        {
            // Same rule as ButtonCommand, for HasSecondaryButton.
            if (Set(ref _secondaryButtonCommand, value))
                OnPropertyChanged(nameof(HasSecondaryButton));
        }
    }

    public bool HasSecondaryButton => SecondaryButtonCommand != null;

    /// <summary>Shows the spinner, of the given size, with no text.</summary>
    public void Loading(int spinnerSize = 38)
    {
        // Show runs first because it sets IsLoading to false; its empty icon and texts and its
        // null buttons clear whatever the last state showed, and only then is the spinner turned
        // on.
        SpinnerSize = spinnerSize;
        Show("", "", "");
        IsLoading = true;
    }

    public void Hide()
    {
        // Only the two flags change; the icon, texts and commands of the last state stay until the
        // next Show replaces them.
        IsLoading = false;
        IsVisible = false;
    }

    /// <summary>
    /// Shows the state a request ended in: no internet or a load error, both with
    /// <paramref name="refreshCommand"/> to retry. A success ends the loading and, with
    /// <paramref name="hideOnSuccess"/>, hides the placeholder; otherwise the caller decides
    /// what the page shows.
    /// </summary>
    public void Set(ApiRequestResult result, ICommand refreshCommand, bool hideOnSuccess = true)
    {
        // On success only the two flags are touched. With hideOnSuccess false the placeholder
        // stays visible with its last content, which after Loading is empty, until the caller
        // picks a state such as EmptyFolder.
        if (result == ApiRequestResult.Success)
        {
            IsLoading = false;
            if (hideOnSuccess)
                IsVisible = false;
            return;
        }

        // Every result other than Success and NoInternet, e.g. ServerError, shows the load error
        // with the same retry command.
        if (result == ApiRequestResult.NoInternet)
            NoInternet(refreshCommand);
        else
            LoadPageError(refreshCommand);
    }

    public void NoInternet(ICommand refreshCommand)
        => Show("wifi-slash", Shared.NoContent_NoInternet_Title, Shared.NoContent_NoInternet_Message, Shared.NoContent_Retry, refreshCommand);

    public void LoadPageError(ICommand refreshCommand)
        => Show("triangle-exclamation", Shared.NoContent_LoadError_Title, Shared.NoContent_LoadError_Message, Shared.NoContent_Retry, refreshCommand);

    public void NoSearchResults_MyTabs()
        => Show("magnifying-glass", Shared.NoContent_NoSearchResults_Title, Shared.NoContent_NoSearchResults_MyTabs_Message);

    public void NoSearchResults_Library()
        => Show("magnifying-glass", Shared.NoContent_NoSearchResults_Title, Shared.NoContent_NoSearchResults_Library_Message);

    public void EmptyFolder()
        => Show("folder-open", Shared.NoContent_EmptyFolder_Title, Shared.NoContent_EmptyFolder_Message);

    public void EmptyTrash()
        => Show("trash", Shared.NoContent_EmptyTrash_Title, Shared.NoContent_EmptyTrash_Message);

    public void PersonalTabs()
        => Show("file-music", Shared.NoContent_PersonalTabs_Title, Shared.NoContent_PersonalTabs_Message);

    /// <summary>
    /// The primary button is the new tablature action and the secondary one explores the library,
    /// the reverse of the parameter order.
    /// </summary>
    public void PersonalTabs(ICommand exploreLibraryCommand, ICommand newTablatureCommand)
        => Show("file-music", Shared.NoContent_PersonalTabs_Title, Shared.NoContent_PersonalTabs_Message,
            Shared.NoContent_PersonalTabs_NewTablature, newTablatureCommand,
            Shared.NoContent_PersonalTabs_ExploreLibrary, exploreLibraryCommand);

    public void MyPublishedTabs(ICommand publishTablatureCommand)
        => Show("globe", Shared.NoContent_MyPublishedTabs_Title, Shared.NoContent_MyPublishedTabs_Message,
            Shared.NoContent_MyPublishedTabs_Publish, publishTablatureCommand);

    public void EmptyHandpanCollection(ICommand createHandpanCommand)
        => Show("circle-dot", Shared.NoContent_EmptyHandpanCollection_Title, Shared.NoContent_EmptyHandpanCollection_Message,
            Shared.NoContent_EmptyHandpanCollection_Create, createHandpanCommand);

    public void EmptyCoursePresenter()
        => Show("graduation-cap", Shared.NoContent_EmptyCourses_Title, Shared.NoContent_EmptyCourses_Message);

    public void NoMoreConflicts()
        => Show("circle-check", Shared.NoContent_NoMoreConflicts_Title, Shared.NoContent_NoMoreConflicts_Message);

    private void Show(string icon, string title, string message,
        string? buttonText = null, ICommand? buttonCommand = null,
        string? secondaryButtonText = null, ICommand? secondaryButtonCommand = null)
    {
        // Every field is assigned, nulls included, so nothing from an earlier state survives, and
        // IsVisible comes last, once the content is in place.
        IsLoading = false;
        Icon = icon;
        Title = title;
        Message = message;
        ButtonText = buttonText;
        ButtonCommand = buttonCommand;
        SecondaryButtonText = secondaryButtonText;
        SecondaryButtonCommand = secondaryButtonCommand;
        IsVisible = true;
    }
}
