/*
 * Home screen model that keeps the main menu, the selected entry and the page shown for it. A
 * selection change, or SetPageAsync, clears the entry's notification count, disposes the old page
 * and has the page factory build and load the new one. Notification bus events raise or lower
 * counts on the Explore and account entries, and the constructor seeds the account count from the
 * user's profile. Dispose tears down the current page and the bus subscription.
 */
using System.Collections.Generic;
using Renroza.Localization;
using System.Linq;
using System.Threading.Tasks;
using System;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.Core;
using System.Windows.Input;
using Renroza.Views;

namespace Renroza.ViewModels;

public class HomeViewModel : MainContentViewModel
{
    /// <summary>
    /// Builds page models by HomePage value; only the run-time constructor sets it, so the design
    /// constructor leaves it and the other services null.
    /// </summary>
    private readonly HomePageFactory _pageFactory;
    private readonly NotificationBus _notificationBus;
    private readonly IOpenFileService _panFileService;

    private HomePageViewModel _CurrentPage;

    public HomePageViewModel CurrentPage
    {
        get => _CurrentPage;
        protected set
        {
            if (Equals(_CurrentPage, value)) return;
            _CurrentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
        }
    }

    /// <summary>
    /// Filled once by InitMainMenuItems in the order MyTabs, Handpans, Explore, Courses,
    /// UserAccount; HomePage.Home has no entry.
    /// </summary>
    public List<HomeMenuItemViewModel> MainMenuItems { get; } = new();

    private HomeMenuItemViewModel _SelectedMainMenuItem;

    public HomeMenuItemViewModel SelectedMainMenuItem
    {
        get => _SelectedMainMenuItem;
        set
        {
            if (Equals(_SelectedMainMenuItem, value)) return;
            _SelectedMainMenuItem = value;
            OnPropertyChanged(nameof(SelectedMainMenuItem));
        }
    }

    private ICommand _CreateCommand;

    public ICommand CreateCommand
    {
        get => _CreateCommand;
        set
        {
            if (Equals(_CreateCommand, value)) return;
            _CreateCommand = value;
            OnPropertyChanged(nameof(CreateCommand));
        }
    }

    //Design constructor.
    public HomeViewModel() : base()
    {
        // Design path: the menu only, with no services, no selection handler and no subscription.
        InitMainMenuItems();
    }

    //Run-time constructor.
    public HomeViewModel(
        HomePageFactory pageFactory,
        NotificationBus notificationBus,
        IOpenFileService panFileService, //Need this in constructor to kickstart the service.
        UserManager userManager,
        IPremiumService premiumService
    ) : base()
    {
        ScrollPreserver.Reset("home");
        
        _pageFactory = pageFactory;
        _notificationBus = notificationBus;
        _panFileService = panFileService;
        
        CreateCommand = new AsyncCommand(_panFileService.CreateNewFileAsync);
        
        InitMainMenuItems();
        
        //Set the page after the remaining page features are loaded.
        AddValueChangedHandler(nameof(SelectedMainMenuItem), () => LoadCurrentPageAsync());
        
        // The account badge counts missing profile steps: one for a null or empty username and one
        // for an unconfirmed email, so a user lacking both gets 2 and a complete profile gets 0.
        int n = 0;
        if (!string.IsNullOrEmpty(userManager.User.Username) == false) n++;
        if (userManager.User.EmailConfirmed == false) n++;
        
        // First cannot fail here, because InitMainMenuItems adds a UserAccount entry
        // unconditionally.
        MainMenuItems.First(i => i.Page == HomePage.UserAccount).NotificationsCount = n ;
        
        _notificationBus.Subscribe(OnNotificationsEvent, true);
    }

    public override void Dispose()
    {
        base.Dispose();
        // The null check covers a screen whose first page load never ran.
        CurrentPage?.Dispose();
        
        
        _notificationBus.Unsubscribe(OnNotificationsEvent);
    }

    /// <summary>
    /// Forwards reactivation to the shown page only, with no reload and no count change; it does
    /// nothing before any page is loaded.
    /// </summary>
    public async Task ReactivateAsync()
    {
        if (CurrentPage != null) await CurrentPage.ReactivateAsync();
    }

    private void InitMainMenuItems()
    {
        var help = new HomeMenuButtonItem(Shared.Help, "circle-question", 
            (parameter) => UriService.LaunchUri(Link.Tutorials));
        
        //Note. Item names need to match page models in HomePageFactory.
        MainMenuItems.Add(new HomeMenuItemViewModel(HomePage.MyTabs, Shared.HomeMenu_MyTabs, "music"));
        MainMenuItems.Add(new HomeMenuItemViewModel(HomePage.Handpans, Shared.HomeMenu_Handpans, "drum-steelpan"));
        MainMenuItems.Add(new HomeMenuItemViewModel(HomePage.Explore, Shared.HomeMenu_Explore, "magnifying-glass"));
        MainMenuItems.Add(new HomeMenuItemViewModel(HomePage.Courses, Shared.HomeMenu_Courses, "graduation-cap"));
        MainMenuItems.Add(new HomeMenuItemViewModel(HomePage.UserAccount, Shared.HomeMenu_Account, "user"));
    }

    /// <summary>
    /// Throws InvalidOperationException when no entry has the page, for example HomePage.Home,
    /// which InitMainMenuItems does not add.
    /// </summary>
    protected HomeMenuItemViewModel GetMenuItem(HomePage page) => MainMenuItems.First(x => x.Page == page);

    public async Task SetPageAsync(HomePage page)
    {
        // Reselecting the current page does nothing; a null selection always proceeds, so the
        // first call loads a page.
        if (SelectedMainMenuItem == null || page != SelectedMainMenuItem.Page)
        {
            // Called before the assignment so that the selection handler is skipped for it and the
            // load below runs once, awaited by this method's caller.
            SkipNextValueChanged(nameof(SelectedMainMenuItem));
            SelectedMainMenuItem = GetMenuItem(page);
            await LoadCurrentPageAsync();
        }
    }

    //Virtual for the design implementation.
    protected virtual async Task LoadCurrentPageAsync()
    {
        try
        {
            var page = SelectedMainMenuItem.Page;
            
            // Global notifications are marked seen only when Explore opens with a nonzero count,
            // so opening it with a count of 0 makes no bus call.
            if (page == HomePage.Explore && SelectedMainMenuItem.NotificationsCount > 0)
            {
                _notificationBus.MarkGlobalNotificationsSeenAsync();
            }
            
            // The count is cleared for every page before loading, whatever the page type.
            SelectedMainMenuItem.ClearNotifications();
            
            // The old page is disposed before the factory builds the next one, so its _disposables
            // are released first.
            CurrentPage?.Dispose();
            CurrentPage = _pageFactory.GetPage(page);
            await CurrentPage.LoadPageAsync();
        }
        catch (Exception ex)
        {
            // Failures are reported here and not rethrown, so neither SetPageAsync's caller nor
            // the selection handler sees them.
            ex.NotifyAndReport();
        }
    }

    /// <summary>
    /// Unseen notifications raise a count; seen ones lower it. Global ones go to Explore; payment
    /// failures go to the account entry. Other types are ignored.
    /// </summary>
    private void OnNotificationsEvent(object sender, NotificationsEventArgs args)
    {
        // Courses, MyTabs and Handpans never get counts from this handler.
        if (args.Unseen)
        {
           switch (args.Type)
           {
               case ENotificationType.Global_NewTablaturePublished:
                   GetMenuItem(HomePage.Explore).AddNotifications(args.Notifications);
                   break;
               case ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate:
               case ENotificationType.User_PaymentFailed_SubscriptionCancelled:
               case ENotificationType.User_PaymentFailed_OneTimePayment:
                   GetMenuItem(HomePage.UserAccount).AddNotifications(args.Notifications);
                   break;
           }
        }
        else
        {
            switch (args.Type)
            {
                case ENotificationType.Global_NewTablaturePublished:
                    GetMenuItem(HomePage.Explore).RemoveNotifications(args.Notifications);
                    break;
                case ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate:
                case ENotificationType.User_PaymentFailed_SubscriptionCancelled:
                case ENotificationType.User_PaymentFailed_OneTimePayment:
                    GetMenuItem(HomePage.UserAccount).RemoveNotifications(args.Notifications);
                    break;
            } 
        }
    }
}
