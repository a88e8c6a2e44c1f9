/*
 * Loads the decisions on the user's submissions, the accepted and rejected notifications, from
 * NotificationBus twenty at a time and shows each page in a new SubmissionDetailsViewModel.
 * InitializeAsync loads page 0 and sets up the page count; SelectPageAsync loads any other page
 * and keeps the page count as it is. NoContent shows a spinner during each load and a retry when
 * the response is null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Renroza.Core;
using Renroza.Services;
using Renroza.Services.Notification;

namespace Renroza.ViewModels;

/// <summary>
/// Dialog listing every decision taken on the user's submissions (accepted or rejected, with the
/// reviewer's message), page by page.
/// </summary>
public class SubmissionHistoryViewModel : BaseViewModel, IDialogContent, IPaginationHost
{
    private const int PageSize = 20;

    private static readonly List<ENotificationType> _types =
    [
        ENotificationType.User_TablatureSubmissionAccepted,
        ENotificationType.User_TablatureSubmissionRejected
    ];

    private readonly NotificationBus? _notificationBus;
    private SubmissionDetailsViewModel _details = new();
    private NoContentViewModel _noContent = new();
    private PaginationManager _paginationManager;

    public SubmissionDetailsViewModel Details { get => _details; set => Set(ref _details, value); }
    public NoContentViewModel NoContent { get => _noContent; set => Set(ref _noContent, value); }
    public PaginationManager PaginationManager { get => _paginationManager; set => Set(ref _paginationManager, value); }

    public SubmissionHistoryViewModel()
    {
        // The pagination manager gets this instance as its host.
        _paginationManager = new PaginationManager(this);
    }

    public SubmissionHistoryViewModel(NotificationBus notificationBus) : this()
    {
        _notificationBus = notificationBus;
    }

    public async Task InitializeAsync()
    {
        await LoadPageAsync(0, true);
    }

    public async Task SelectPageAsync(int pageIndex)
    {
        await LoadPageAsync(pageIndex, false);
    }

    private async Task LoadPageAsync(int pageIndex, bool isNewSearch)
    {
        // Without a bus, as after the parameterless constructor, no page is loaded and the spinner
        // never appears.
        if (_notificationBus == null)
            return;

        NoContent.Loading();
        var response = await _notificationBus.GetAsync(pageIndex, PageSize, _types);
        if (response == null)
        {
            // The retry runs InitializeAsync, so it reloads page 0 and resets the pages rather
            // than retrying the page that failed.
            NoContent.Set(ApiRequestResult.ServerError, new AsyncCommand(InitializeAsync));
            return;
        }

        NoContent.Hide();
        // Each page replaces the details view model as a whole instead of updating the old one.
        Details = new SubmissionDetailsViewModel(response.Notifications, true);
        // The page count is set only on a new search, from the page size and total count the
        // response reports, so changing pages does not reset it.
        if (isNewSearch)
            PaginationManager.InitPages(response.PageSize, response.TotalCount);
    }
}
