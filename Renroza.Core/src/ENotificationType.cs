/*
 * Notification kinds in numbered blocks: global ones from 0, tablature events from 1000, payment
 * failures from 2000, and trial or subscription events from 3000.
 */
namespace Renroza.Core
{
    public enum ENotificationType
    {
        Global_NewTablaturePublished = 0,
        /// <summary>
        /// GLOBAL_LAST is 1, one above the only global kind.
        /// </summary>
        GLOBAL_LAST = 1,

        User_TablatureSubmitted = 1000,
        User_TablatureUpdated = 1001,
        User_TablatureDeleted = 1002,
        User_TablatureSubmissionRejected = 1003,
        User_TablatureSubmissionAccepted = 1004,

        User_PaymentFailed_PendingPaymentMethodUpdate = 2000,
        User_PaymentFailed_SubscriptionCancelled = 2001,
        User_PaymentFailed_OneTimePayment = 2002,

        User_TrialAvailable = 3000,
        User_TrialEnded = 3001,
        User_SubscriptionEnded = 3002
    }
}
