/*
 * Models the pricing table: PricingPlanModel holds one plan's display strings, computed in its
 * full constructor from a plan, an integer base amount and an optional discount. Its parameterless
 * constructor serves JSON deserialization, which fills only public properties. PricingTableModel
 * groups the three paid plans with promotion data and library counts, and SetCurrentPlan flags the
 * user's plan among them.
 */
using Renroza.Core.Localization;
using Renroza.WebServer.Services;
using System;
using System.Formats.Asn1;
using System.Text;
using System.Text.Json.Serialization;

namespace Renroza.Core
{
    public class PricingPlanModel
    {
        /// <summary>
        /// These private fields are set only by the full constructor and are not serialized, so on
        /// a deserialized instance SetDiscount works from a base amount of 0.
        /// </summary>
        private int _baseAmount;
        private PaymentInterval _interval;

        public PremiumPlan Plan { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string PriceBeforeDiscount { get; set; }
        public string? Discount { get; set; }
        public string Interval { get; set; }
        public bool IsCurrentPlan { get; set; }


        [JsonConstructor]
        public PricingPlanModel()
        {

        }

        public PricingPlanModel(
            PremiumPlan plan,
            string name,
            string description,
            int baseAmount,
            DiscountModel? discount = null)
        {
            _baseAmount = baseAmount;
            // Free and trial plans also map to OneTime, whose interval text is empty.
            _interval = plan switch
            {
                PremiumPlan.MonthlySubscription =>
                    PaymentInterval.Monthly,

                PremiumPlan.AnnualSubscription =>
                    PaymentInterval.Annual,

                PremiumPlan.LifetimeAccess =>
                    PaymentInterval.OneTime,

                _ =>
                    PaymentInterval.OneTime
            };

            Plan = plan;
            Name = name;
            Description = description;
            Interval = _interval.GetString();
            Price = baseAmount.ToPrice();
            SetDiscount(discount);
        }

        public void SetDiscount(DiscountModel? discount)
        {
            // Without a discount, PriceBeforeDiscount and Discount stay null. With one, for
            // example a 499 base at 20% off, PriceBeforeDiscount becomes 4.99€, Price becomes 499
            // - 99 = 400, printed as 4€, and Discount becomes -20%.
            if (discount == null || discount.HasDiscount == false)
            {
                return;
            }

            PriceBeforeDiscount = _baseAmount.ToPrice();
            Price = _baseAmount.ToPrice(discount);
            Discount = discount.GetDiscountBadge(withMinus: true);
        }
    }

    public class PricingTableModel
    {
        public PricingPlanModel? MonthlySubscription { get; set; }
        public PricingPlanModel? AnnualSubscription { get; set; }
        public PricingPlanModel? LifetimeAccess { get; set; }
        public DateTime? DiscountExpirationDate { get; set; }
        public bool HasDiscount { get; set; }
        public string? PromotionText { get; set; }
        public int Library_TotalTabsCount { get; set; }
        public int Library_FreeTabsCount { get; set; }
        public string? PromotionName { get; set; }
        public PremiumPlan CurrentPlan { get; set; }

        public void SetCurrentPlan(PremiumPlan plan)
        {
            CurrentPlan = plan;
            // All three plan models must be set, because the ! operators only silence null
            // warnings. At most one plan is flagged, and a free or trial plan leaves all three
            // false.
            MonthlySubscription!.IsCurrentPlan = plan == PremiumPlan.MonthlySubscription;
            AnnualSubscription!.IsCurrentPlan = plan == PremiumPlan.AnnualSubscription;
            LifetimeAccess!.IsCurrentPlan = plan == PremiumPlan.LifetimeAccess;
        }
    }
}
