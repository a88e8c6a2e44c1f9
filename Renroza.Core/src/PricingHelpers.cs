/*
 * Extension helpers that classify PremiumPlan values and turn plan data and integer amounts into
 * display text. Amounts are integers in hundredths of the currency unit. ToPrice applies an
 * optional DiscountModel, divides by 100 and appends a euro sign, and both the plan-aware ToPrice
 * and PricingPlanModel build on it. Text comes from the UserAccount and Pricing resources, and
 * dates and numbers are formatted through CultureManager_Core.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.WebServer.Services;
using System;
using System.ComponentModel.DataAnnotations;

namespace Renroza.Core
{
    public static class PricingHelpers
    {
        public static bool IsSubscription(this PremiumPlan plan)
        {
            return plan == PremiumPlan.MonthlySubscription
                || plan == PremiumPlan.AnnualSubscription;
        }

        public static bool IsLifetimeAccess(this PremiumPlan plan)
        {
            return plan == PremiumPlan.LifetimeAccess;
        }

        /// <summary>
        /// Relies on enum order: any plan whose value is at or above MonthlySubscription counts as
        /// premium, so a plan added with a higher value would count too.
        /// </summary>
        public static bool IsPremium(this PremiumPlan plan)
        {
            return plan >= PremiumPlan.MonthlySubscription;
        }

        public static bool IsFreeOrTrial(this PremiumPlan plan)
        {
            return plan == PremiumPlan.FreeAccount
                || plan == PremiumPlan.TrialPeriod;
        }

        /// <summary>
        /// Throws NotImplementedException for any value without a case, such as an undefined int
        /// cast to PremiumPlan, whereas GetExpirationDetails returns an empty string for such
        /// values.
        /// </summary>
        public static string GetPlanName(this PremiumPlan plan)
        {
            return plan switch
            {
                PremiumPlan.FreeAccount =>
                    UserAccount.CurrentPlanName_FreeAccount,

                PremiumPlan.TrialPeriod =>
                    UserAccount.CurrentPlanName_TrialPeriod,

                PremiumPlan.MonthlySubscription =>
                    UserAccount.CurrentPlanName_MonthlySubscription,

                PremiumPlan.AnnualSubscription =>
                    UserAccount.CurrentPlanName_AnnualSubscription,

                PremiumPlan.LifetimeAccess =>
                    UserAccount.CurrentPlanName_LifetimeAccess,

                _ =>
                    throw new NotImplementedException("No name was specified for " + plan.ToString()),
            };
        }

        /// <summary>
        /// The description names what the annual plan saves over twelve monthly payments, in whole
        /// percent (3999 against 499 a month saves 33).
        /// </summary>
        public static string GetAnnualSubDescription(int annualAmount, int monthlyAmount)
        {
            // Multiplying by 100.0 makes the division floating-point, and Math.Round rounds halves
            // to even by default. For example, 9999 a year against 999 a month gives 100 - 999900
            // / 11988 = 100 - 83.41 = 16.59, which is shown as 17.
            return string.Format(
                Localization.Pricing.PremiumPlan_AnnualSubscription_Description,
                (int)Math.Round(100 - annualAmount * 100.0 / (12 * monthlyAmount))
            );
        }

        public static string GetExpirationDetails(
            this PremiumPlan plan,
            DateTime expirationDate,
            bool isAutoRenewed)
        {
            string dateStr = CultureManager_Core.GetCultureFormattedDate(expirationDate, includeTime: true);

            // Subscriptions choose between the renews-on and ends-on text using isAutoRenewed;
            // free, lifetime and unknown plans give an empty string.
            return plan switch
            {
                PremiumPlan.FreeAccount or PremiumPlan.LifetimeAccess
                    => "",

                PremiumPlan.TrialPeriod
                    => string.Format(UserAccount.Expiration_TrialExpiresOn, dateStr),

                PremiumPlan.MonthlySubscription or PremiumPlan.AnnualSubscription
                    => isAutoRenewed
                        ? string.Format(UserAccount.Expiration_SubscriptionRenewsOn, dateStr)
                        : string.Format(UserAccount.Expiration_SubscriptionEndsOn, dateStr),

                _
                    => ""
            };
        }

        public static string GetExpirationDetails(
            this int plan,
            DateTime expirationDate,
            bool isAutoRenewed)
        {
            // The cast does not check that the int is a defined PremiumPlan; an undefined value
            // reaches the default arm and yields an empty string.
            return ((PremiumPlan)plan).GetExpirationDetails(expirationDate, isAutoRenewed);
        }

        public static string ToPrice(this int amount, DiscountModel? discount = null)
        {
            // The discount is applied before conversion, and GetDiscountedAmount never goes below
            // 0, so an oversized discount prints as 0€.
            if(discount != null && discount.HasDiscount)
            {
                amount = discount.GetDiscountedAmount(amount);
            }

            const int divider = 100;
            var euroAmount = ((decimal)amount) / (decimal)divider;
            // A whole amount drops its decimals, otherwise two are shown. For example, 1500 prints
            // as 15€, while 499 prints as 4.99 with the culture's separator. N0 and N2 also add
            // group separators, so 150000 prints as 1,500€ in a comma-grouping culture.
            string decimals = euroAmount % (decimal)1 == 0 ? "N0" : "N2";
            string formattedAmount = euroAmount.ToString(decimals, CultureManager_Core.CurrentCulture);

            return formattedAmount + "€";
        }

        public static string ToPrice(
            int amount,
            PremiumPlan plan,
            DiscountModel? discount = null)
        {
            // Not an extension method. A zero amount returns an empty string before any
            // formatting; otherwise only the two subscription plans get a per-month or per-year
            // suffix.
            if (amount == 0) { return string.Empty; }

            string euroStr = ToPrice(amount, discount);

            return plan switch
            {
                PremiumPlan.MonthlySubscription =>
                    euroStr + " " + Localization.Pricing.PerMonth,

                PremiumPlan.AnnualSubscription =>
                    euroStr + " " + Localization.Pricing.PerYear,

                _ =>
                    euroStr
            };
        }

        public static string GetString(this PaymentInterval interval)
        {
            // OneTime maps to an empty suffix, and any other unlisted value throws.
            return interval switch
            {
                PaymentInterval.OneTime =>
                    "",

                PaymentInterval.Annual =>
                    Localization.Pricing.PerYear_Slash,

                PaymentInterval.Monthly =>
                    Localization.Pricing.PerMonth_Slash,

                _ =>
                    throw new NotImplementedException($"{interval} is not supported.")
            };
        }
    }
}
