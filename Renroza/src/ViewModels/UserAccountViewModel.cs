/*
 * Drives the account page: the signed-in user's email, username and password editors, the current
 * premium plan and the actions allowed for it, a pricing table, an email-confirmation panel and a
 * banner for failed payments. The constructor reads the user from UserManager through
 * OnUserUpdatedInternal, then keeps the page current by handling UserManager.UserUpdated and
 * EmailConfirmed and notification-bus events, all of which Dispose detaches. SetCurrentPlan turns
 * the plan into flags such as CanChangePlan, which LoadPageAsync checks before fetching pricing.
 * Payment-failure notifications go from OnNotificationsEvent into _paymentNotification,
 * DisplayNotification builds a banner from it, and the banner's actions end by marking it seen.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.Services.Notification;
using Renroza.WebServer.Services;
using ReactiveUI;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class UserAccountViewModel : HomePageViewModel, IPremiumPlanHost
    {
        /// <summary>
        /// Sets none of the injected services or commands; only the inline field defaults for
        /// NoContent and LanguageSelector exist on an instance built this way.
        /// </summary>
        public UserAccountViewModel() { }

        public UserAccountViewModel(UserManager userManager, NotificationBus notificationBus, IDialogManager dialogManager, IAuthorizationService authorizationService, IAuthentificationPageFactory authPageFactory, ToastManager notificationToastManager, IPremiumService premiumService, ApplicationSettings appSettings)
        {
            _userManager = userManager;
            _notificationBus = notificationBus;
            _authPageFactory = authPageFactory;
            _toastManager = notificationToastManager;
            _premiumService = premiumService;
            _dialogManager = dialogManager;
            _authorizationService = authorizationService;
            _appSettings = appSettings;

            // The refresh command reruns LoadPageAsync, and LoadPageAsync also hands it to
            // NoContent.Set for the retry action on the empty or error view.
            RefreshPricingTableCommand = new AsyncCommand(LoadPageAsync);

            DeleteAccountCommand = new AsyncCommand(DeleteAccountAsync);
            // Sign-out runs only after the open-file service agrees, so a cancelled save prompt
            // leaves the user signed in.
            SignOutCommand = new AsyncCommand(async () =>
            {
                // Open files with unsaved changes are offered a save first; Cancel keeps the session.
                if (await IoC.Get<IOpenFileService>().CanCloseOpenFilesAsync(logout: true))
                    await _userManager.LogoutAsync();
            });
            StartTrialCommand = new AsyncCommand(_premiumService.StartTrialAsync);
            PremiumMoreDetailsCommand = new AsyncCommand(_premiumService.SeePremiumPlansAsync);
            ManageSubscriptionCommand = new AsyncCommand(_premiumService.OpenSubscriptionPortalAsync);
            CancelSubscriptionCommand = new AsyncCommand(_premiumService.CancelSubscriptionAsync);
            RenewSubscriptionCommand = new AsyncCommand(_premiumService.RenewSubscriptionAsync);
            // The command parameter must be a boxed PremiumPlan, since the pricing table supplies
            // the plan to buy; any other value makes the cast throw.
            UpgradeToPremiumPlanCommand = new AsyncCommand(async (parameter) => { await _premiumService.UpgradeToPremiumAsync((PremiumPlan)parameter);});

            // Each editor is seeded with the user's current value and given the method below that
            // performs the change and returns the UserResult for it.
            Email = new AccountInformationViewModel(UserAccount.Email, userManager.User.Email, UpdateEmailAsync);

            Username = new AccountInformationViewModel(UserAccount.Username, userManager.User.Username, UpdateUsernameAsync);

            Password = new AccountPasswordViewModel(UpdatePasswordAsync);

            // Must run after the three editors exist and before LoadPageAsync is called, because
            // it sets CanChangePlan, which LoadPageAsync checks, and attaches the EmailConfirmed
            // handler when needed.
            OnUserUpdatedInternal();

            // Starting an edit in one field cancels edits in the other two, so at most one of
            // email, username and password is open at a time.
            Email.EditStarted = () => { Username.CancelEdit(null); Password.CancelEdit(null); };
            Username.EditStarted = () => { Email.CancelEdit(null); Password.CancelEdit(null); };
            Password.EditStarted = () => { Username.CancelEdit(null); Email.CancelEdit(null); };
            _userManager.UserUpdated += OnUserUpdated;
            _notificationBus.Subscribe(OnNotificationsEvent, true);

            IsAdmin = authorizationService.IsAdmin_TrueValue();
            // UseAsAdmin is copied from the service before its change handler is registered on the
            // next lines, so seeding the value does not write back into the service.
            UseAsAdmin = authorizationService.UseAsAdmin;
            // Relies on languageSelector being created inline in its field initializer; otherwise
            // this registration would run on null.
            LanguageSelector.AddValueChangedHandler(nameof(LanguageSelector.SelectedLanguage), LanguageChanged);
            AddValueChangedHandler(nameof(UseAsAdmin), UseAsAdminChanged);
        }

        /// <summary>
        /// Every property below follows one pattern: the setter returns early when the new value
        /// equals the stored one (Equals for objects, ordinal string.Equals for text, == for
        /// bools), so assigning the same value raises no change notification.
        /// </summary>
        public AccountInformationViewModel Email
        {
            get => email;
            set
            {
                if (Equals(email, value))
                    return;
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public AccountInformationViewModel Username
        {
            get => username;
            set
            {
                if (Equals(username, value))
                    return;
                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public AccountPasswordViewModel Password
        {
            get => password;
            set
            {
                if (Equals(password, value))
                    return;
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public PricingTableViewModel PricingTable
        {
            get => pricingTable;
            set
            {
                if (Equals(pricingTable, value))
                    return;
                pricingTable = value;
                OnPropertyChanged(nameof(PricingTable));
            }
        }

        public bool CanManageSubscription
        {
            get => canManageSubscription;
            set
            {
                if (canManageSubscription == value)
                    return;
                canManageSubscription = value;
                OnPropertyChanged(nameof(CanManageSubscription));
            }
        }

        public bool SubCancelsAtPeriodEnd
        {
            get => subCancelsAtPeriodEnd;
            set
            {
                if (subCancelsAtPeriodEnd == value)
                    return;
                subCancelsAtPeriodEnd = value;
                OnPropertyChanged(nameof(SubCancelsAtPeriodEnd));
            }
        }

        public bool CanStartTrial
        {
            get => canStartTrial;
            set
            {
                if (canStartTrial == value)
                    return;
                canStartTrial = value;
                OnPropertyChanged(nameof(CanStartTrial));
            }
        }

        public bool CanChangePlan
        {
            get => canChangePlan;
            set
            {
                if (canChangePlan == value)
                    return;
                canChangePlan = value;
                OnPropertyChanged(nameof(CanChangePlan));
            }
        }

        public bool HasPremium
        {
            get => hasPremium;
            set
            {
                if (hasPremium == value)
                    return;
                hasPremium = value;
                OnPropertyChanged(nameof(HasPremium));
            }
        }

        public ConfirmEmailViewModel ConfirmEmail
        {
            get => confirmEmail;
            set
            {
                if (Equals(confirmEmail, value))
                    return;
                confirmEmail = value;
                OnPropertyChanged(nameof(ConfirmEmail));
            }
        }

        public AccountNotification Notification
        {
            get => notification;
            set
            {
                if (Equals(notification, value))
                    return;
                notification = value;
                OnPropertyChanged(nameof(Notification));
            }
        }

        public NoContentViewModel NoContent
        {
            get => noContent;
            set
            {
                if (Equals(noContent, value))
                    return;
                noContent = value;
                OnPropertyChanged(nameof(NoContent));
            }
        }

        public string CurrentPlan
        {
            get => currentPlan;
            set
            {
                if (string.Equals(currentPlan, value))
                    return;
                currentPlan = value;
                OnPropertyChanged(nameof(CurrentPlan));
            }
        }

        public string CurrentPlanDetails
        {
            get => currentPlanDetails;
            set
            {
                if (string.Equals(currentPlanDetails, value))
                    return;
                currentPlanDetails = value;
                OnPropertyChanged(nameof(CurrentPlanDetails));
            }
        }

        public string SubscriptionDetails
        {
            get => subscriptionDetails;
            set
            {
                if (string.Equals(subscriptionDetails, value))
                    return;
                subscriptionDetails = value;
                OnPropertyChanged(nameof(SubscriptionDetails));
            }
        }

        public string ChangePlanPhrase
        {
            get => changePlanPhrase;
            set
            {
                if (string.Equals(changePlanPhrase, value))
                    return;
                changePlanPhrase = value;
                OnPropertyChanged(nameof(ChangePlanPhrase));
            }
        }

        public string TrialPeriodDescription
        {
            get => trialPeriodDescription;
            set
            {
                if (string.Equals(trialPeriodDescription, value))
                    return;
                trialPeriodDescription = value;
                OnPropertyChanged(nameof(TrialPeriodDescription));
            }
        }

        public LanguageSelectorViewModel LanguageSelector
        {
            get => languageSelector;
            set
            {
                if (Equals(languageSelector, value))
                    return;
                languageSelector = value;
                OnPropertyChanged(nameof(LanguageSelector));
            }
        }

        public bool IsAdmin
        {
            get => isAdmin;
            set
            {
                if (isAdmin == value)
                    return;
                isAdmin = value;
                OnPropertyChanged(nameof(IsAdmin));
            }
        }

        public bool UseAsAdmin
        {
            get => useAsAdmin;
            set
            {
                if (useAsAdmin == value)
                    return;
                useAsAdmin = value;
                OnPropertyChanged(nameof(UseAsAdmin));
            }
        }

        public ICommand CancelSubscriptionCommand
        {
            get => cancelSubscriptionCommand;
            set
            {
                if (Equals(cancelSubscriptionCommand, value))
                    return;
                cancelSubscriptionCommand = value;
                OnPropertyChanged(nameof(CancelSubscriptionCommand));
            }
        }

        public ICommand RenewSubscriptionCommand
        {
            get => renewSubscriptionCommand;
            set
            {
                if (Equals(renewSubscriptionCommand, value))
                    return;
                renewSubscriptionCommand = value;
                OnPropertyChanged(nameof(RenewSubscriptionCommand));
            }
        }

        public ICommand ManageSubscriptionCommand
        {
            get => manageSubscriptionCommand;
            set
            {
                if (Equals(manageSubscriptionCommand, value))
                    return;
                manageSubscriptionCommand = value;
                OnPropertyChanged(nameof(ManageSubscriptionCommand));
            }
        }

        public ICommand StartTrialCommand
        {
            get => startTrialCommand;
            set
            {
                if (Equals(startTrialCommand, value))
                    return;
                startTrialCommand = value;
                OnPropertyChanged(nameof(StartTrialCommand));
            }
        }

        public ICommand DeleteAccountCommand
        {
            get => deleteAccountCommand;
            set
            {
                if (Equals(deleteAccountCommand, value))
                    return;
                deleteAccountCommand = value;
                OnPropertyChanged(nameof(DeleteAccountCommand));
            }
        }

        public ICommand SignOutCommand
        {
            get => signOutCommand;
            set
            {
                if (Equals(signOutCommand, value))
                    return;
                signOutCommand = value;
                OnPropertyChanged(nameof(SignOutCommand));
            }
        }

        public ICommand PremiumMoreDetailsCommand
        {
            get => premiumMoreDetailsCommand;
            set
            {
                if (Equals(premiumMoreDetailsCommand, value))
                    return;
                premiumMoreDetailsCommand = value;
                OnPropertyChanged(nameof(PremiumMoreDetailsCommand));
            }
        }

        public ICommand RefreshPricingTableCommand
        {
            get => refreshPricingTableCommand;
            set
            {
                if (Equals(refreshPricingTableCommand, value))
                    return;
                refreshPricingTableCommand = value;
                OnPropertyChanged(nameof(RefreshPricingTableCommand));
            }
        }

        public ICommand UpgradeToPremiumPlanCommand
        {
            get => upgradeToPremiumPlanCommand;
            set
            {
                if (Equals(upgradeToPremiumPlanCommand, value))
                    return;
                upgradeToPremiumPlanCommand = value;
                OnPropertyChanged(nameof(UpgradeToPremiumPlanCommand));
            }
        }


        /// <summary>
        /// Backing fields for the bindable properties above.
        /// </summary>
        private AccountInformationViewModel email;
        private AccountInformationViewModel username;
        private AccountPasswordViewModel password;
        private PricingTableViewModel pricingTable;
        private bool canManageSubscription;
        private bool subCancelsAtPeriodEnd;
        private bool canStartTrial;
        private bool canChangePlan;
        private bool hasPremium;
        private ConfirmEmailViewModel confirmEmail;
        private AccountNotification notification;
        /// <summary>
        /// Created inline so the empty/loading view is ready before LoadPageAsync first calls
        /// Loading on it.
        /// </summary>
        private NoContentViewModel noContent = new();
        private string currentPlan;
        private string currentPlanDetails;
        private string subscriptionDetails;
        private string changePlanPhrase;
        private string trialPeriodDescription;
        private LanguageSelectorViewModel languageSelector = new();
        private bool isAdmin;
        private bool useAsAdmin;
        private ICommand cancelSubscriptionCommand;
        private ICommand renewSubscriptionCommand;
        private ICommand manageSubscriptionCommand;
        private ICommand startTrialCommand;
        private ICommand deleteAccountCommand;
        private ICommand signOutCommand;
        private ICommand premiumMoreDetailsCommand;
        private ICommand refreshPricingTableCommand;
        private ICommand upgradeToPremiumPlanCommand;

        private readonly NotificationBus _notificationBus;
        private readonly UserManager _userManager;
        private readonly IAuthentificationPageFactory _authPageFactory;
        private readonly ToastManager _toastManager;
        private readonly IPremiumService _premiumService;
        private readonly IDialogManager _dialogManager;
        private readonly IAuthorizationService _authorizationService;
        private readonly ApplicationSettings _appSettings;
        /// <summary>
        /// The newest unseen payment-failure notification received so far, or null;
        /// DisplayNotification builds the banner from it, and it is cleared only when a seen event
        /// includes it.
        /// </summary>
        private NotificationDto? _paymentNotification;

        /// <summary>
        /// EmailConfirmed is removed unconditionally; removing a handler that was never attached is
        /// a no-op for C# events, so this holds whether or not the email was still unconfirmed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _userManager.UserUpdated -= OnUserUpdated;
            _userManager.EmailConfirmed -= OnEmailConfirmed;
            _notificationBus.Unsubscribe(OnNotificationsEvent);
        }

        /// <summary>
        /// Returns at once when CanChangePlan is false, which SetCurrentPlan sets only for
        /// LifetimeAccess, so lifetime users never fetch pricing. Otherwise NoContent shows
        /// loading, then reflects the API result with the refresh command as retry.
        /// </summary>
        public override async Task LoadPageAsync()
        {
            if (!CanChangePlan)
                return;
            NoContent.Loading();
            ApiResult<PricingTableModel> apiPricing = await _premiumService.GetPricingTableAsync();
            NoContent.Set(apiPricing.Result, RefreshPricingTableCommand);
            // PricingTable is replaced only on success, so a failed refresh keeps whatever table
            // was shown before.
            if (apiPricing.IsSuccess)
                PricingTable = new PricingTableViewModel(apiPricing.Content, this);
        }

        /// <summary>
        /// Passes the UserResult straight back to the email editor; unlike the username and
        /// password updates, it shows no toast here.
        /// </summary>
        private async Task<UserResult> UpdateEmailAsync(string email)
        {
            return await _userManager.UpdateEmailAsync(email);
        }

        private async Task<UserResult> UpdateUsernameAsync(string username)
        {
            UserResult result = await _userManager.UpdateUsernameAsync(username);
            if (result.Success)
            {
                // The toast task is discarded so the result goes back to the editor without
                // waiting for the toast.
                _ = _toastManager.Success(UserAccount.Message_Success_UsernameUpdated);
            }
            return result;
        }

        /// <summary>
        /// The parameter is the current password; the new one is read from Password.NewPassword, so
        /// the password editor must hold it when it invokes this callback.
        /// </summary>
        private async Task<UserResult> UpdatePasswordAsync(string currentPassword)
        {
            UserResult result = await _userManager.UpdatePasswordAsync(currentPassword, Password.NewPassword);
            if (result.Success)
            {
                _ = _toastManager.Success(UserAccount.Message_Success_PasswordUpdated);
            }
            return result;
        }

        private async Task DeleteAccountAsync()
        {
            var viewModel = new DeleteAccountDialogViewModel();
            DialogViewModel dialogViewModel = new DialogViewModel { Content = viewModel };

            // A false result from the dialog ends the method with no account change.
            if (!await _dialogManager.ShowAsync(dialogViewModel))
                return;

            // The password is read from the dialog's view model after it closes, so it is whatever
            // the user typed in the dialog. A failed deletion shows nothing here.
            bool success = await _userManager.DeleteAccountAsync(viewModel.Password);
            if (success)
            {
                _ = _toastManager.Success(UserAccount.DeleteAccount_Success, 4);
            }
        }

        /// <summary>
        /// Handles the three payment-failure types only; other notification types are ignored in
        /// both branches.
        /// </summary>
        private void OnNotificationsEvent(object? sender, NotificationsEventArgs args)
        {
            if (args.Unseen)
            {
                switch (args.Type)
                {
                    case ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate:
                    case ENotificationType.User_PaymentFailed_SubscriptionCancelled:
                    case ENotificationType.User_PaymentFailed_OneTimePayment:
                        {
                            // Takes the most recent notification of this event by CreatedAt.
                            NotificationDto notification = args.Notifications
                                .OrderByDescending(n => n.CreatedAt)
                                .FirstOrDefault();
                            // Keeps the stored notification when the incoming one is older: with a
                            // stored one created at T2 and an incoming one at T1 earlier than T2,
                            // the stored one stays and DisplayNotification redraws it.
                            if (_paymentNotification is null || notification.CreatedAt >= _paymentNotification.CreatedAt)
                                _paymentNotification = notification;
                            // Runs even when the stored notification was kept, and it switches on
                            // the stored notification's type, which can differ from args.Type.
                            DisplayNotification();
                        }
                        break;
                }
            }
            else
            {
                switch (args.Type)
                {
                    case ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate:
                    case ENotificationType.User_PaymentFailed_SubscriptionCancelled:
                    case ENotificationType.User_PaymentFailed_OneTimePayment:
                        // Clears the banner only when the notification it was built from is among
                        // those just marked seen; seen events for other notifications leave it in
                        // place.
                        if (_paymentNotification is not null && args.Notifications.Contains(_paymentNotification))
                        {
                            _paymentNotification = null;
                            Notification = null;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// With no stored notification the banner is cleared; otherwise each payment-failure type
        /// gets its own title, text and actions.
        /// </summary>
        private void DisplayNotification()
        {
            if (_paymentNotification == null)
            {
                Notification = null;
                return;
            }
            switch(_paymentNotification.Type)
            {
                case ENotificationType.User_PaymentFailed_PendingPaymentMethodUpdate:
                    // This banner is built only while the user is on an auto-renewed subscription;
                    // in any other case Notification is left as it was, not cleared.
                    if (PricingHelpers.IsSubscription(_userManager.CurrentPlan) && _userManager.User.IsAutoRenewed)
                    {
                        Notification = new AccountNotification(UserAccount.AccountNotification_LastPaymentFailed_Label, UserAccount.AccountNotification_LastPaymentFailed)
                            .WithPrimaryCommand(UserAccount.AccountNotification_LastPaymentFailed_UpdatePaymentMethod, OpenSubscriptionPortalAsync)
                            .WithSecondaryCommand(UserAccount.AccountNotification_LastPaymentFailed_CancelSubscription, CancelPastDueSubscriptionAsync);
                    }
                    break;
                case ENotificationType.User_PaymentFailed_SubscriptionCancelled:
                    Notification = new AccountNotification(UserAccount.AccountNotification_SubscriptionCancelled_Label, UserAccount.AccountNotification_SubscriptionCancelled)
                        .WithPrimaryCommand(UserAccount.AccountNotification_Dismiss, DismissNotificationAsync);
                    break;
                case ENotificationType.User_PaymentFailed_OneTimePayment:
                    Notification = new AccountNotification(UserAccount.AccountNotification_OneTimePaymentFailed_Label, UserAccount.AccountNotification_OneTimePaymentFailed)
                        .WithPrimaryCommand(UserAccount.AccountNotification_OneTimePaymentFailed_CTA, PurchaseLifetimeAccessAsync)
                        .WithSecondaryCommand(UserAccount.AccountNotification_Dismiss, DismissNotificationAsync);
                    break;
            }
        }

        /// <summary>
        /// Hides the banner right away and starts marking the stored notification seen without
        /// awaiting it; _paymentNotification is cleared later, when the seen event reaches
        /// OnNotificationsEvent.
        /// </summary>
        private Task DismissNotificationAsync()
        {
            Notification = null;
            if (_paymentNotification != null)
                _ = _notificationBus.MarkUserNotificationSeenAsync(_paymentNotification);
            return Task.CompletedTask;
        }

        private async Task PurchaseLifetimeAccessAsync()
        {
            // The upgrade is started first and awaited last, so the banner is dismissed while the
            // purchase runs and any exception from the upgrade still reaches the caller after
            // dismissal.
            Task upgrade = _premiumService.UpgradeToPremiumAsync(PremiumPlan.LifetimeAccess);
            await DismissNotificationAsync();
            await upgrade;
        }

        private async Task OpenSubscriptionPortalAsync()
        {
            // The banner is dismissed one second after the payment-method update call returns; if
            // that call throws, it stays.
            await _premiumService.UpdatePaymentMethodAsync();
            await Task.Delay(1000);
            await DismissNotificationAsync();
        }

        private async Task CancelPastDueSubscriptionAsync()
        {
            // Dismisses only after the cancellation completes, so a failing cancellation leaves
            // the banner showing.
            await _premiumService.CancelPastDueSubscriptionAsync();
            await DismissNotificationAsync();
        }

        /// <summary>
        /// Matches the Task-returning UserUpdated event signature; the work is synchronous.
        /// </summary>
        private Task OnUserUpdated(UserUpdatedArgs args)
        {
            OnUserUpdatedInternal();
            return Task.CompletedTask;
        }



        /// <summary>
        /// Called from the constructor and on every user update, so both the confirmation panel and
        /// the plan fields always follow the latest user data.
        /// </summary>
        private void OnUserUpdatedInternal()
        {
            SetConfirmEmail();
            SetCurrentPlan();
        }

        private void SetConfirmEmail()
        {
            // The handler is detached first so repeated user updates never attach it more than
            // once; it is attached again only while the email is unconfirmed.
            _userManager.EmailConfirmed -= OnEmailConfirmed;
            if (_userManager.User.EmailConfirmed)
            {
                ConfirmEmail = null;
            }
            else
            {
                // The factory's page for AppPage.ConfirmEmail must be a ConfirmEmailViewModel or
                // this cast throws.
                ConfirmEmail = (ConfirmEmailViewModel)_authPageFactory.GetPage(AppPage.ConfirmEmail);
                _userManager.EmailConfirmed += OnEmailConfirmed;
            }
        }

        /// <summary>
        /// Leaves the handler attached; the next SetConfirmEmail call, on a user update or Dispose,
        /// removes it.
        /// </summary>
        private void OnEmailConfirmed()
        {
            _ = _toastManager.Success(UserAccount.Message_Success_EmailConfirmed, 3, double.NaN);
            ConfirmEmail = null;
        }

        /// <summary>
        /// Reads the plan and billing values from the current user and passes them to the overload
        /// below.
        /// </summary>
        private void SetCurrentPlan()
        {
            PremiumPlan currentPlan = _userManager.CurrentPlan;
            bool isAutoRenewed = _userManager.User.IsAutoRenewed;
            DateTime expirationDate = _userManager.User.ExpirationDate;
            int trialDays = _userManager.User.TrialDays;
            int subscriptionAmount = _userManager.User.SubscriptionAmount;
            SetCurrentPlan(currentPlan, isAutoRenewed, expirationDate, trialDays, subscriptionAmount);
        }

        /// <summary>
        /// Protected with defaulted arguments so a derived class can show a plan without real user
        /// data. Example: MonthlySubscription, auto-renewed, gives CanManageSubscription and
        /// CanChangePlan true, the ChangePlan phrase and a price from ToPrice; FreeAccount with
        /// trialDays 14 gives CanStartTrial true and a trial message formatted with 14.
        /// </summary>
        protected void SetCurrentPlan(PremiumPlan currentPlan, bool isAutoRenewed, DateTime expirationDate = default, int trialDays = 0, int subscriptionAmount = 0)
        {
            CurrentPlan = PricingHelpers.GetPlanName(currentPlan);
            CurrentPlanDetails = PricingHelpers.GetExpirationDetails(currentPlan, expirationDate, isAutoRenewed);
            // True for every plan without auto-renewal, including FreeAccount and LifetimeAccess, not
            // only for cancelled subscriptions.
            SubCancelsAtPeriodEnd = !isAutoRenewed;
            // No-op until LoadPageAsync has produced a table.
            PricingTable?.SelectCurrentPlan(currentPlan);

            // Set to true up front; only the FreeAccount case turns it off, so the trial, both
            // subscriptions and LifetimeAccess all count as premium.
            HasPremium = true;
            // A plan value not listed here leaves the five flags and two strings set by the switch
            // at their previous values.
            switch (currentPlan)
            {
                case PremiumPlan.FreeAccount:
                    // A free account can start a trial only while trialDays is above zero; zero or
                    // negative days hide the trial offer.
                    CanStartTrial = trialDays > 0;
                    CanManageSubscription = false;
                    CanChangePlan = true;
                    ChangePlanPhrase = Pricing.UpgradeToPremium;
                    SubscriptionDetails = "";
                    HasPremium = false;
                    break;

                case PremiumPlan.TrialPeriod:
                    CanStartTrial = false;
                    CanManageSubscription = false;
                    CanChangePlan = true;
                    ChangePlanPhrase = Pricing.UpgradeToPremium;
                    SubscriptionDetails = "";
                    break;

                case PremiumPlan.MonthlySubscription:
                case PremiumPlan.AnnualSubscription:
                    CanStartTrial = false;
                    CanManageSubscription = true;
                    CanChangePlan = true;
                    ChangePlanPhrase = Pricing.ChangePlan;
                    // Only the two subscription plans show a price; every other case sets
                    // SubscriptionDetails to an empty string.
                    SubscriptionDetails = PricingHelpers.ToPrice(subscriptionAmount, currentPlan);
                    break;

                case PremiumPlan.LifetimeAccess:
                    CanStartTrial = false;
                    CanManageSubscription = false;
                    CanChangePlan = false;
                    ChangePlanPhrase = "";
                    SubscriptionDetails = "";
                    break;
            }

            // Computed after the switch because it reads CanStartTrial as set there.
            TrialPeriodDescription = CanStartTrial ? 
                string.Format(UserAccount.Trial_TrialAvailable_Message, trialDays) 
                : "";
        }

        /// <summary>
        /// Registered in the constructor as the UseAsAdmin change handler, so toggling the bound
        /// value updates the authorization service.
        /// </summary>
        private void UseAsAdminChanged()
        {
            _authorizationService.UseAsAdmin = UseAsAdmin;
        }

        /// <summary>
        /// A null selection is ignored; otherwise the selected language's Name is saved to
        /// application settings and a message dialog with no cancel button is shown without waiting
        /// for it to close.
        /// </summary>
        private void LanguageChanged()
        {
            if (LanguageSelector.SelectedLanguage is null)
                return;
            string language = LanguageSelector.SelectedLanguage.Name;
            _appSettings.Set(s => s.Language, language);
            
            var viewModel = new DialogViewModel
            {
                Content = new MessageViewModel(Localization.Shared.Settings_Language_ConfirmMessage),
                HasCancelButton = false
            };
            _dialogManager.Show(viewModel);
        }
    } // UserAccountViewModel
} // Notepan.ViewModels
