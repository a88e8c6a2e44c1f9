using System.Threading.Tasks;
using Renroza.Core;

namespace Renroza.Services;

/// <summary>
/// Premium plans of the signed-in user: the pricing table, the trial, the upgrade through the
/// browser checkout and the subscription's management.
/// </summary>
public interface IPremiumService
{
    Task<ApiResult<PricingTableModel>> GetPricingTableAsync();

    Task StartTrialAsync();

    Task SeePremiumPlansOrTrialAsync();

    Task SeePremiumPlansAsync();

    Task UpgradeToPremiumAsync(PremiumPlan plan);

    Task CancelSubscriptionAsync();

    Task RenewSubscriptionAsync();

    Task CancelPastDueSubscriptionAsync();

    Task OpenSubscriptionPortalAsync();

    Task UpdatePaymentMethodAsync();
}
