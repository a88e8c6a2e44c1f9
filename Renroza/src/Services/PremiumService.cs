/*
 * Runs the premium flows against the API. It fetches the pricing table and tab count and caches
 * them in static fields shared by all instances. It shows trial, plan, cancel and renew dialogs
 * through IDialogManager, posts the chosen action, reports the outcome with toasts and stores the
 * returned user state through UserManager. API calls that block the UI are wrapped in
 * IoC.LoadingService scopes.
 */
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services.Notification;
using Renroza.ViewModels;
using System;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Localization = Renroza.Core.Localization;

namespace Renroza.Services;

public class PremiumService : IPremiumService
{
    /// <summary>
    /// Static cache, set only by a successful GetPricingTableAsync and shared across instances.
    /// </summary>
    private static PricingTableModel _pricingTable;
    /// <summary>
    /// Zero means unknown. It is filled from the pricing table or from the tablatures count
    /// endpoint.
    /// </summary>
    private static int _tabsCount;
    private readonly UserManager _userManager;
    private readonly ToastManager _toastManager;
    private readonly ApiClient _apiClient;
    private readonly IDialogManager _dialogManager;

    public PremiumService(UserManager userManager, ToastManager notificationToastManager,
        ApiClient apiClient, IDialogManager dialogManager)
    {
        _userManager = userManager;
        _toastManager = notificationToastManager;
        _apiClient = apiClient;
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// The first call fetches the table. On success it caches the table, stamps the current plan on
    /// it and seeds the tab count. A failed or empty response is returned uncached, so the next
    /// call tries again. Later calls skip the API and wrap the cached table in a new successful
    /// ApiResult.
    /// </summary>
    public async Task<ApiResult<PricingTableModel>> GetPricingTableAsync()
    {
        if (_pricingTable == null)
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(8));
            // ~8s since this is on the startup path — an unreachable API call waits up to the 100s API timeout
            // which is way too much. This will just fail and load the table when needed instead.
            const string requestUri = "api/pricing-table";
            var response = await _apiClient.GetAsync(requestUri, JsonContext.Default.PricingTableModel, cts.Token);
            if (response.IsSuccess && response.Content is not null)
            {
                _pricingTable = response.Content;
                _pricingTable.CurrentPlan = _userManager.CurrentPlan;

                _tabsCount = _pricingTable.Library_TotalTabsCount;
            }
            return response;
        }

        // update current plan only
        _pricingTable.CurrentPlan = _userManager.CurrentPlan;

        // Each result wraps the same cached instance, so setting CurrentPlan above also changes
        // the table held by earlier callers.
        var result = new ApiResult<PricingTableModel>(_pricingTable);

        return result;
    }

    /// <summary>
    /// Returns the cached count, fetching it only while it is 0. On failure it returns 400 without
    /// caching, so the next call retries. A server answer of 0 is also never cached and is fetched
    /// again each time.
    /// </summary>
    private async Task<int> GetTabsCountAsync()
    {
        if (_tabsCount == 0)
        {
            const string requestUri = "api/tablatures/count";
            var response = await _apiClient.GetAsync<int>(requestUri, JsonContext.Default.Int32);
            if (response.IsSuccess)
            {
                _tabsCount = response.Content;
            }
            else
            {
                // fallback
                return 400;
            }
        }

        return _tabsCount;
    }

    /// <summary>
    /// Returns silently for a logged-out user or one with lifetime access. Otherwise it shows the
    /// trial offer with the user's trial days and the tab total, and starts the trial only when the
    /// dialog returns true.
    /// </summary>
    public async Task StartTrialAsync()
    {
        if (!_userManager.HasLoggedInUser || _userManager.User.HasLifetimeAccess())
        {
            return;
        }
        var trialDays = _userManager.User.TrialDays;
        var total = await GetTabsCountAsync();
        var content = new StartTrialViewModel(trialDays, total);
        var dialog = new DialogViewModel
        {
            Content = content,
            HideButtons = true,
            WhiteCaptionButtons = true,
        };
        var use7DayTrial = await _dialogManager.ShowAsync(dialog);
        if (!use7DayTrial)
        {
            return;
        }

        await InternalStartTrialAsync();
    }

    private async Task InternalStartTrialAsync()
    {
        // The scope is disposed explicitly right after the post, so the loading indicator is
        // hidden before the toasts and the user update. The later disposal by using var is ignored
        // by the scope.
        using var _ = IoC.LoadingService.Load();
        var response = await _apiClient.PostAsync<StartTrialResponse>("api/start-trial", JsonContext.Default.StartTrialResponse);
        _.Dispose();

        // Success shows either the expiration toast (duration argument 5) or the deny reason (8).
        // A bad request shows its first error, and every other failure uses Notify.
        if (response.IsSuccess)
        {
            var data = response.Content;
            if (data.TrialStarted)
            {
                var expiration = data.User.ExpirationDate;
                var datePhrase = string.Format(Core.Localization.UserAccount.Trial_TrialStarted_Message, CultureManager_Core.GetCultureFormattedDate(expiration, true));
                _toastManager.Success(datePhrase, Core.Localization.UserAccount.Trial_TrialStarted_Title, 5);
            }
            else
            {
                var errorMessage = data.DenyReasonPhrase;
                _toastManager.Error(errorMessage, 8);
            }

            // Runs whether or not the trial started, because both outcomes carry the user state
            // returned by the server.
            await _userManager.UpdateUserAsync(data.User);
        }
        else if (response.IsBadRequest)
        {
            var errorMessage = response.GetFirstError();
            _toastManager.Error(errorMessage);
        }
        else
        {
            response.Notify();
        }
    }

    public async Task SeePremiumPlansOrTrialAsync()
    {
        if (_userManager.HasLoggedInUser && _userManager.User.HasLifetimeAccess())
        {
            return;
        }

        // Routes by remaining trial days: with TrialDays 7 the trial offer is shown, and with 0
        // the plans dialog is shown.
        if (_userManager.User.TrialDays > 0)
        {
            await StartTrialAsync();
        }
        else
        {
            await SeePremiumPlansAsync();
        }
    }

    public async Task SeePremiumPlansAsync()
    {
        if (_userManager.HasLoggedInUser && _userManager.User.HasLifetimeAccess())
        {
            return;
        }

        var content = new PremiumDialogViewModel(this, _userManager.User.TrialDays);
        // Initialization is started without awaiting it, so the dialog opens at once while its
        // content loads.
        content.InitializeAsync();
        var dialog = new DialogViewModel
        {
            Content = content,
            HideButtons = true,
            WhiteCaptionButtons = true,
        };
        var purchase = await _dialogManager.ShowAsync(dialog);
        if (!purchase)
        {
            return;
        }

        // Calls InternalStartTrialAsync directly, without the confirmation dialog that
        // StartTrialAsync shows.
        if (content.UseTrial)
        {
            // Additional safety to prevent accidentally starting a 7 day trial twice
            await InternalStartTrialAsync();
            return;
        }

        var selectedPlan = content.GetSelectedPlan();
        if (selectedPlan is null)
        {
            return;
        }
        await UpgradeToPremiumAsync(selectedPlan.Value);
    }


    /// <summary>
    /// After the plan check, it opens a redirect dialog without awaiting it, then posts the
    /// checkout request. On success it launches the returned URL. After one second it shows the
    /// close button and waits for the dialog, refreshing the state (not awaited) when the dialog
    /// returns false. On failure it closes the dialog and notifies. The finally block always closes
    /// the dialog, including after an exception.
    /// </summary>
    public async Task UpgradeToPremiumAsync(PremiumPlan plan)
    {
        if (!CanUpgradeToPlan(plan))
        {
            return;
        }

        var request = new UpgradeToPremiumRequest
        {
            PortalOptions = GetBillingPortalOptions(),
            SelectedPlan = plan,
        };
        var notif = new BrowserRedirectionViewModel(_userManager, _toastManager);
        var dialog = new DialogViewModel
        {
            Title = Core.Localization.UserAccount.UpgradeToPremium_RedirectDialogTitle,
            Content = notif,
            HideButtons = true,
            HideCloseButton = true,
            TopMost = false,
            CloseOnEscape = false,
        };
        var dialogTask = _dialogManager.ShowAsync(dialog);
        try
        {
            // The delay starts before the post, so the total wait is the longer of the two rather
            // than their sum. A 500 ms request still shows the dialog for about 2 s, while a 3 s
            // request takes about 3 s.
            var minDelay = Task.Delay(2000);
            const string apiUrl = "api/checkout";
            var response = await _apiClient.PostAsync(apiUrl, JsonContext.Default.String, request);
            await minDelay;
            if (response.IsSuccess)
            {
                UriService.LaunchUri(response.Content);
                await Task.Delay(1000);
                notif.RedirectingToBrowser = false;
                dialog.HideCloseButton = false;
                if (await dialogTask == false)
                {
                    // Just refresh if user clicks "Cancel"
                    notif.RefreshAsync();
                }
            }
            else
            {
                _dialogManager.Close(dialog);
                response.Notify(8);
            }
        }
        catch (Exception ex)
        {
            ex.Report();
        }
        finally
        {
            _dialogManager.Close(dialog);
        }
    }

    /// <summary>
    /// Checks run in order. A free or trial target gives an error, a current lifetime plan gives an
    /// info toast, and the same plan as the current one gives an info toast. Only when none applies
    /// does it return true.
    /// </summary>
    private bool CanUpgradeToPlan(PremiumPlan selectedPlan)
    {
        if (PricingHelpers.IsFreeOrTrial(selectedPlan))
        {
            var message = string.Format(Core.Localization.UserAccount.UpgradeToPremium_Error_InvalidPlan, PricingHelpers.GetPlanName(selectedPlan));
            _toastManager.Error(message);
            return false;
        }

        var currentPlan = _userManager.CurrentPlan;
        if (PricingHelpers.IsLifetimeAccess(currentPlan))
        {
            _toastManager.Info(Core.Localization.UserAccount.UpgradeToPremium_Error_AlreadyLifetime);
            return false;
        }

        if (currentPlan == selectedPlan)
        {
            var message = string.Format(Core.Localization.UserAccount.UpgradeToPremium_Error_SamePlan, PricingHelpers.GetPlanName(currentPlan));
            _toastManager.Info(message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// After confirmation it posts destroyPremium true to the shared cancel-or-renew endpoint.
    /// IsAutoRenewed is taken from the server's CancelsAtPeriodEnd, so a still-renewing result
    /// means the cancel did not take effect. The user is saved in both cases.
    /// </summary>
    public async Task CancelSubscriptionAsync()
    {
        var user = _userManager.User;
        var formattedDate = CultureManager_Core.GetCultureFormattedDate(user.ExpirationDate, true);

        var isAutoDeniedText = string.Format(Core.Localization.UserAccount.CancelSubscription_Dialog_Text, formattedDate);
        var content = new MessageViewModel(isAutoDeniedText, Core.Localization.UserAccount.CancelSubscription_Dialog_Title, 600);
        var dialog = new DialogViewModel
        {
            Content = content,
            OkButtonText = Core.Localization.UserAccount.CancelSubscription,
            CancelButtonText = Core.Localization.UserAccount.CancelSubscription_Dialog_DontCancel,
        };
        if (!await _dialogManager.ShowAsync(dialog))
        {
            return;
        }

        using var _ = IoC.LoadingService.Load();
        const bool destroyPremium = true;
        var response = await _apiClient.PostAsync<CancelOrRenewSubscriptionResponse>("api/subscription/cancel-or-renew", JsonContext.Default.CancelOrRenewSubscriptionResponse, destroyPremium);
        _.Dispose();

        if (response.IsSuccess)
        {
            user.IsAutoRenewed = !response.Content.CancelsAtPeriodEnd;
            if (user.IsAutoRenewed)
            {
                // This will rarely happen, only if the destroyPremium parameter was changed
                _toastManager.TryAgain();
            }
            else
            {
                var message = string.Format(Core.Localization.UserAccount.CancelSubscription_Success_Message, formattedDate);
                _toastManager.Success(message, Core.Localization.UserAccount.CancelSubscription_Success);
            }

            await _userManager.UpdateUserAsync(user);
        }
        else
        {
            response.Notify();
        }
    }

    /// <summary>
    /// Mirrors CancelSubscriptionAsync with destroyPremium false. Here, still renewing is the
    /// success case.
    /// </summary>
    public async Task RenewSubscriptionAsync()
    {
        var user = _userManager.User;

        var formattedDate = CultureManager_Core.GetCultureFormattedDate(user.ExpirationDate, true);
        var initial = string.Format(Core.Localization.UserAccount.ResumeSubscription_Dialog_Text, formattedDate);
        var content = new MessageViewModel(initial, Core.Localization.UserAccount.ResumeSubscription_Dialog_Title, 600);
        var dialog = new DialogViewModel
        {
            Content = content,
            OkButtonText = Core.Localization.UserAccount.ResumeSubscription_Dialog_Button_Renew,
            CancelButtonText = Core.Localization.UserAccount.ResumeSubscription_Dialog_Button_Cancel
        };
        if (!await _dialogManager.ShowAsync(dialog))
        {
            return;
        }

        using var _ = IoC.LoadingService.Load();
        const bool destroyPremium = false;
        var response = await _apiClient.PostAsync<CancelOrRenewSubscriptionResponse>("api/subscription/cancel-or-renew", JsonContext.Default.CancelOrRenewSubscriptionResponse, destroyPremium);
        _.Dispose();
        if (response.IsSuccess)
        {
            user.IsAutoRenewed = !response.Content.CancelsAtPeriodEnd;
            if (user.IsAutoRenewed)
            {
                _toastManager.Success(string.Format(Core.Localization.UserAccount.ResumeSubscription_Success, formattedDate));
            }
            else
            {
                // This will rarely happen, only if the destroyPremium parameter was changed
                _toastManager.TryAgain();
            }

            await _userManager.UpdateUserAsync(user);
        }
        else
        {
            response.Notify();
        }
    }

    /// <summary>
    /// Shows no confirmation and no loading scope. On success it sets IsAutoRenewed to false
    /// locally without reading any content from the response, then saves the user.
    /// </summary>
    public async Task CancelPastDueSubscriptionAsync()
    {
        var response = await _apiClient.PostAsync("api/subscription/cancel-pastdue");
        if (response.IsSuccess)
        {
            _toastManager.Success(Core.Localization.UserAccount.Success_SubscriptionCancelled, 3, double.NaN);
            _userManager.User.IsAutoRenewed = false;
            await _userManager.UpdateUserAsync(_userManager.User);
        }
        else
        {
            response.Notify();
        }
    }

    /// <summary>
    /// Posts the portal options and opens the returned URL in the browser. On success the loading
    /// scope stays open until the method returns.
    /// </summary>
    public async Task OpenSubscriptionPortalAsync()
    {
        using var _ = IoC.LoadingService.Load();
        const string requestUri = "api/subscription/customer-portal";
        var response = await _apiClient.PostAsync<string>(requestUri, JsonContext.Default.String,
            GetBillingPortalOptions());
        if (response.IsSuccess)
        {
            UriService.LaunchUri(response.Content);
        }
        else
        {
            // Hide loading animation to prevent locking the UI
            _.Dispose();
            response.Notify();
        }
    }

    /// <summary>
    /// Works the same way as OpenSubscriptionPortalAsync, but against the payment-method endpoint.
    /// </summary>
    public async Task UpdatePaymentMethodAsync()
    {
        using var _ = IoC.LoadingService.Load();
        const string requestUri = "api/subscription/update-payment-method";
        var request = await _apiClient.PostAsync<string>(requestUri, JsonContext.Default.String,
            GetBillingPortalOptions());
        if (request.IsSuccess)
        {
            UriService.LaunchUri(request.Content);
        }
        else
        {
            // Hide loading animation to prevent locking the UI
            _.Dispose();
            request.Notify();
        }
    }

    /// <summary>
    /// Uses the app culture's two-letter language, but replaces "en" with the installed OS UI
    /// language. For example, an English app on a German OS sends "de", while a French app sends
    /// "fr".
    /// </summary>
    private BillingPortalOptions GetBillingPortalOptions()
    {
        var locale = CultureManager_Core.CurrentCulture.TwoLetterISOLanguageName;
        if (locale == "en")
        {
            // Stripe doesn't support en-AU, haha
            locale = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
        }
        return new BillingPortalOptions
        {
            Locale = locale,
        };
    }
}
