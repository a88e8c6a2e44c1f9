/*
 * Design-time account screens for the designer. The base constructor puts a DummyCommand in every
 * command and fills in the sample email, username, password and pricing table. It also wires the
 * rows so that only one is edited at a time. Each subclass constructor runs after the base
 * constructor and calls SetCurrentPlan with a different plan and arguments. Some subclasses also
 * set ConfirmEmail or Notification, or replace the pricing table the base set.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System;

namespace Renroza.ViewModels
{
    /// <summary>
    /// Design-time account screen, with dummy commands and sample fields.
    /// </summary>
    public class DesignUserAccountViewModel : UserAccountViewModel
    {
        public DesignUserAccountViewModel()
        {
            // Each command is a DummyCommand, so the designer's buttons have something to bind to
            // without any account logic behind them.
            CancelSubscriptionCommand = new DummyCommand();
            RenewSubscriptionCommand = new DummyCommand();
            StartTrialCommand = new DummyCommand();
            DeleteAccountCommand = new DummyCommand();
            ManageSubscriptionCommand = new DummyCommand();
            SignOutCommand = new DummyCommand();
            PremiumMoreDetailsCommand = new DummyCommand();
            RefreshPricingTableCommand = new DummyCommand();
            // Email and Username are built the same way: a label from UserAccount, a sample value,
            // and default as the third argument.
            Email =
                new AccountInformationViewModel(UserAccount.Email, "jane.doe@mail.example", default);
            Username =
                new AccountInformationViewModel(UserAccount.Username, "Notepan", default);
            // The password row takes no arguments, unlike the email and username rows.
            Password = new AccountPasswordViewModel();
            PricingTable = new DesignPricingTableViewModel();

            // Only one row is edited at a time: starting an edit on any row cancels the edit on
            // the other two.
            Email.EditStarted = () =>
            {
                Username.CancelEdit(null);
                Password.CancelEdit(null);
            };

            // The handlers read Email, Username and Password when they are invoked, not when they
            // are assigned. They act on whatever rows those properties hold at that moment.
            Username.EditStarted = () =>
            {
                Email.CancelEdit(null);
                Password.CancelEdit(null);
            };

            // Each handler cancels exactly the two rows that are not its own, so the three
            // handlers together cover every pair.
            Password.EditStarted = () =>
            {
                Username.CancelEdit(null);
                Email.CancelEdit(null);
            };
        }
    }

    /// <summary>
    /// Design-time sample showing every alert at once: the email-confirmation banner, an annual
    /// plan on trial, and the payment alert.
    /// </summary>
    public class DesignUserAccountViewModel_AllNotifications : DesignUserAccountViewModel
    {
        /// <summary>
        /// The base constructor has already filled the rows and commands, so this constructor only
        /// adds the banner, the plan and the notification on top.
        /// </summary>
        public DesignUserAccountViewModel_AllNotifications()
        {
            ConfirmEmail = new ConfirmEmailViewModel { Email = "jane.doe@mail.example" };
            // The subscription amount here is 6000 (annual), while the monthly sample uses 1000; both
            // are in cents, as SetCurrentPlan reads them.
            SetCurrentPlan(PremiumPlan.AnnualSubscription, false, new DateTime(2025, 10, 28), trialDays: 14, subscriptionAmount: 6000);
            // This is the only sample that sets Notification.
            Notification = new DesignAccountNotification();
        }
    }

    /// <summary>
    /// Pairs the email-confirmation banner with a free plan, with no dates or amounts.
    /// </summary>
    public class DesignUserAccountViewModel_ConfirmEmail : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_ConfirmEmail()
        {
            ConfirmEmail = new ConfirmEmailViewModel { Email = "jane.doe@mail.example" };
            SetCurrentPlan(PremiumPlan.FreeAccount, false);
        }
    }

    public class DesignUserAccountViewModel_Discount : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_Discount()
        {
            SetCurrentPlan(PremiumPlan.FreeAccount, false);
            // Replaces the pricing table the base constructor set, while the plan stays free like
            // the plain free sample.
            PricingTable = new DesignPricingTableViewModel_Discount();
        }
    }

    public class DesignUserAccountViewModel_FreeAccount : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_FreeAccount()
        {
            SetCurrentPlan(PremiumPlan.FreeAccount, false);
        }
    }

    public class DesignUserAccountViewModel_Trial : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_Trial()
        {
            // Passes a date and trialDays: 0 but no subscription amount.
            SetCurrentPlan(PremiumPlan.TrialPeriod, false, new DateTime(2025, 10, 28), trialDays: 0);
        }
    }
    public class DesignUserAccountViewModel_MonthlySub : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_MonthlySub()
        {
            // The second argument is true here and in the pending sample, and false in every other
            // sample.
            SetCurrentPlan(PremiumPlan.MonthlySubscription, true, new DateTime(2025, 10, 28), trialDays: 0, subscriptionAmount: 1000);
        }
    }
    public class DesignUserAccountViewModel_AnnualSub : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_AnnualSub()
        {
            SetCurrentPlan(PremiumPlan.AnnualSubscription, false, new DateTime(2025, 10, 28), trialDays: 0, subscriptionAmount: 6000);
        }
    }

    public class DesignUserAccountViewModel_LifetimeAccess : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_LifetimeAccess()
        {
            // Like the free samples, this passes only the plan and false, with no date, trial days
            // or amount.
            SetCurrentPlan(PremiumPlan.LifetimeAccess, false);
        }
    }

    /// <summary>
    /// Built the same way as the monthly sample, with the subscription amount left out.
    /// </summary>
    public class DesignUserAccountViewModel_PendingSubscription : DesignUserAccountViewModel
    {
        public DesignUserAccountViewModel_PendingSubscription()
        {
            SetCurrentPlan(PremiumPlan.MonthlySubscription, true, new DateTime(2025, 10, 28), trialDays: 0);
        }
    }
}
