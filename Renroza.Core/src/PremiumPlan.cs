/*
 * Enumerates account plans numbered 0 to 3, then LifetimeAccess at 5, leaving 4 unnamed.
 */
namespace Renroza.Core
{
    public enum PremiumPlan
    {
        FreeAccount,
        TrialPeriod,
        MonthlySubscription,
        AnnualSubscription,
        LifetimeAccess = 5
    }
}
