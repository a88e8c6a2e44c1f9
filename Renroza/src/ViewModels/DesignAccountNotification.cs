/*
 * Sample last-payment-failed notification built from fixed localized strings; both commands return
 * an already completed task, so pressing either button does nothing.
 */
using Renroza.Core.Localization;
using System.Threading.Tasks;

namespace Renroza.ViewModels
{
    public class DesignAccountNotification : AccountNotification
    {
        public DesignAccountNotification() : base(
            UserAccount.AccountNotification_LastPaymentFailed_Label,
            UserAccount.AccountNotification_LastPaymentFailed)
        {
            WithPrimaryCommand(UserAccount.AccountNotification_LastPaymentFailed_UpdatePaymentMethod, () => Task.CompletedTask);
            WithSecondaryCommand(UserAccount.AccountNotification_LastPaymentFailed_CancelSubscription, () => Task.CompletedTask);
        }
    }
}
