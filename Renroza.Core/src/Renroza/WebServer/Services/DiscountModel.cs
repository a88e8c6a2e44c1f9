/*
 * Represents a discount as an amount off, in the same hundredths as prices, or as a whole-number
 * percent off. When both are positive, the percent takes precedence for both the badge and the
 * discounted amount.
 */
using Renroza.Core;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Renroza.WebServer.Services
{
    public class DiscountModel
    {
        public int AmountOff { get; set; }
        public int PercentOff { get; set; }

        public bool HasDiscount => AmountOff > 0 || PercentOff > 0;
        public bool IsPercentOffDiscount => PercentOff > 0;

        public DiscountModel(
            int amountOff,
            int percentOff)
        {
            AmountOff = amountOff;
            PercentOff = percentOff;
        }

        public DiscountModel(
            long? amountOff,
            decimal? percentOff)
        {
            // Missing values become 0, and the decimal percent is truncated toward zero, so 12.5
            // becomes 12.
            int amount = amountOff.HasValue ? (int)amountOff.Value : 0;
            int percent = percentOff.HasValue ? (int)percentOff.Value : 0;

            AmountOff = amount;
            PercentOff = percent;
        }

        public string GetDiscountBadge(bool withMinus)
        {
            if (!HasDiscount)
            {
                return "";
            }

            // An amount-off badge goes through ToPrice, so 500 shows as 5€.
            string discountText = IsPercentOffDiscount
                ? $"{PercentOff}%"
                : AmountOff.ToPrice() ?? "";

            return withMinus
                ? "-" + discountText
                : discountText;
        }

        public int GetDiscountedAmount(int baseAmount)
        {
            if (!HasDiscount)
            {
                return baseAmount;
            }

            // Integer division truncates the percent cut, which rounds the price up. For example,
            // 999 at 15% cuts 14985/100 = 149, leaving 850. A cut larger than the base is clamped
            // to 0.
            int discountedAmount = IsPercentOffDiscount
                ? baseAmount - ((baseAmount * PercentOff) / 100)
                : baseAmount - AmountOff;

            return Math.Max(0, discountedAmount);
        }
    }
}
