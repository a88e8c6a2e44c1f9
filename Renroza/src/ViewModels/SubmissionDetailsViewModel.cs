/*
 * Turns notification records into submission result rows for a dialog. Add keeps only accepted and
 * rejected submission notifications, decodes each payload with the JsonContext, sorts that batch
 * and appends it to Items. Sorting covers only the batch passed in, so repeated Add calls append
 * sorted blocks rather than one merged order.
 */
using Renroza.Core;
using Renroza.Localization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Renroza.ViewModels;

public class SubmissionDetailsViewModel : BaseViewModel, IDialogContent
{
    /// <summary>
    /// Starts as an empty collection so Add can append without a constructor assigning Items.
    /// </summary>
    private ObservableCollection<SubmissionResultViewModel> _items = new();
    private bool _showHeader;

    public ObservableCollection<SubmissionResultViewModel> Items
    {
        get => _items;
        set
        {
            if (Equals(_items, value)) return;
            _items = value;
            OnPropertyChanged(nameof(Items));
        }
    }
    
    public bool ShowHeader
    {
        get => _showHeader;
        set
        {
            if (_showHeader == value) return;
            _showHeader = value;
            OnPropertyChanged(nameof(ShowHeader));
        }
    }
    
    public SubmissionDetailsViewModel()
    {
    }

    public SubmissionDetailsViewModel(List<NotificationDto> notifications, bool showHeader)
    {
        ShowHeader = showHeader;
        Add(notifications);
    }

    public void Add(List<NotificationDto> notifications)
    {
        var allItems = new List<SubmissionResultViewModel>();
        
        foreach (var notification in notifications)
        {
            // Any other notification type is skipped without error.
            if (notification.Type == ENotificationType.User_TablatureSubmissionAccepted)
            {
                var payload = notification.GetPayload<SubmissionStatusChangedNotification>(JsonContext.Default.SubmissionStatusChangedNotification);
                allItems.Add(new SubmissionResultViewModel(payload, true));
            }
            else if (notification.Type == ENotificationType.User_TablatureSubmissionRejected)
            {
                var payload = notification.GetPayload<SubmissionStatusChangedNotification>(JsonContext.Default.SubmissionStatusChangedNotification);
                allItems.Add(new SubmissionResultViewModel(payload, false));
            }
        }

        // Descending on a bool puts true first: accepted B, rejected A and accepted C end up as B,
        // C, A.
        allItems = allItems
            .OrderByDescending(i => i.IsAccepted)
            .ThenBy(i => i.Title)
            .ToList();
            
        foreach (var item in allItems)
        {
            Items.Add(item);
        }
    }
}
