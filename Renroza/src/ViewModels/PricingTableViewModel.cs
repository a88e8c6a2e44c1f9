/*
 * View models for the premium price list: PricingPlanViewModel holds the display strings of one
 * plan built from a PricingPlanModel. PricingTableViewModel builds the monthly, annual and
 * lifetime plans from a PricingTableModel, removes discounts whose expiration date has passed, and
 * flags the plan equal to the model's current plan. PremiumDialogViewModel later reads the
 * IsCurrentPlan and IsSelected flags of these plans. The Design classes and DummyPremiumPlanHost
 * fill the same types with fixed sample values.
 */
using System;
using System.Collections.Generic;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.WebServer.Services;

namespace Renroza.ViewModels
{
	public class PricingPlanViewModel : BaseViewModel
	{
		private string _name;

		public string Name
		{
			get => _name;
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal))
					return;
				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		private string _description;

		public string Description
		{
			get => _description;
			set
			{
				if (string.Equals(_description, value, StringComparison.Ordinal))
					return;
				_description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		private string _price;

		public string Price
		{
			get => _price;
			set
			{
				if (string.Equals(_price, value, StringComparison.Ordinal))
					return;
				_price = value;
				OnPropertyChanged(nameof(Price));
			}
		}

		private string _priceBeforeDiscount;

		public string PriceBeforeDiscount
		{
			get => _priceBeforeDiscount;
			set
			{
				if (string.Equals(_priceBeforeDiscount, value, StringComparison.Ordinal))
					return;
				_priceBeforeDiscount = value;
				// PriceBeforeDiscountWithInterval is derived from this field, so its change is
				// raised too; the Interval setter does the same.
				OnPropertyChanged(nameof(PriceBeforeDiscountWithInterval));
				OnPropertyChanged(nameof(PriceBeforeDiscount));
			}
		}

		/// <summary>
		/// Joins the two values with one space: "10.00" and "per month" give "10.00 per month". A
		/// null or empty pre-discount price gives "" whatever the interval is.
		/// </summary>
		public string PriceBeforeDiscountWithInterval =>
			!string.IsNullOrEmpty(_priceBeforeDiscount)
				? PriceBeforeDiscount + " " + Interval
				: "";

		private string _discount;

		public string Discount
		{
			get => _discount;
			set
			{
				if (string.Equals(_discount, value, StringComparison.Ordinal))
					return;
				_discount = value;
				OnPropertyChanged(nameof(Discount));
			}
		}

		private string _interval;

		public string Interval
		{
			get => _interval;
			set
			{
				if (string.Equals(_interval, value, StringComparison.Ordinal))
					return;
				_interval = value;
				OnPropertyChanged(nameof(PriceBeforeDiscountWithInterval));
				OnPropertyChanged(nameof(Interval));
			}
		}

		private string _cta;

		public string CTA
		{
			get => _cta;
			set
			{
				if (string.Equals(_cta, value, StringComparison.Ordinal))
					return;
				_cta = value;
				OnPropertyChanged(nameof(CTA));
			}
		}

		private bool _isCurrentPlan;

		public bool IsCurrentPlan
		{
			get => _isCurrentPlan;
			set
			{
				if (_isCurrentPlan == value)
					return;
				_isCurrentPlan = value;
				OnPropertyChanged(nameof(IsCurrentPlan));
			}
		}

		private bool _isSelected;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected == value)
					return;
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		private PremiumPlan _plan;

		public PremiumPlan Plan
		{
			get => _plan;
			set
			{
				if (_plan == value)
					return;
				_plan = value;
				OnPropertyChanged(nameof(Plan));
			}
		}

		private IPremiumPlanHost _host;

		public IPremiumPlanHost Host
		{
			get => _host;
			set
			{
				if (Equals(_host, value))
					return;
				_host = value;
				OnPropertyChanged(nameof(Host));
			}
		}

		public PricingPlanViewModel()
		{
		}

		/// <summary>
		/// Copies the model's strings as they are. IsCurrentPlan starts false until
		/// SetIsCurrentPlan runs. The call-to-action is CTA_Buy for LifetimeAccess and
		/// CTA_Subscribe for both subscriptions.
		/// </summary>
		public PricingPlanViewModel(PricingPlanModel data, PremiumPlan plan, IPremiumPlanHost host)
		{
			Host = host;
			Plan = plan;
			Name = data.Name;
			Description = data.Description;
			Price = data.Price;
			PriceBeforeDiscount = data.PriceBeforeDiscount;
			Discount = data.Discount;
			Interval = data.Interval;
			IsCurrentPlan = false;
			CTA = plan == PremiumPlan.LifetimeAccess ? Pricing.CTA_Buy : Pricing.CTA_Subscribe;
		}

		/// <summary>
		/// Reverts to the undiscounted price: with Price "8.00", PriceBeforeDiscount "10.00" and
		/// Discount "-20%", it ends with Price "10.00" and both other fields empty. A plan with no
		/// pre-discount price is left as it is, so a second call does nothing.
		/// </summary>
		public void RemoveDiscount()
		{
			if(string.IsNullOrEmpty(PriceBeforeDiscount))
				return;
			
			Price = PriceBeforeDiscount;
			PriceBeforeDiscount = "";
			Discount = "";
		}

		public void SetIsCurrentPlan(PremiumPlan currentPlan)
		{
			// Exact enum comparison against this plan's own Plan value, so the call clears the
			// flag as well as setting it.
			IsCurrentPlan = currentPlan == Plan;
		}
	}

	/// <summary>
	/// Sample monthly plan with no discount.
	/// </summary>
	public class DesignPricingPlanViewModel : PricingPlanViewModel
	{
		public DesignPricingPlanViewModel()
		{
			Host = new DummyPremiumPlanHost();
			Name = Pricing.PremiumPlan_MonthlySubscription;
			Description = Pricing.PremiumPlan_MonthlySubscription_Description;
			Price = PricingHelpers.ToPrice(1000, null);
			PriceBeforeDiscount = "";
			Discount = "";
			Interval = PricingHelpers.GetString(PaymentInterval.Monthly);
			IsCurrentPlan = false;
			CTA = Pricing.CTA_Subscribe;
		}
	}

	public class DesignPricingPlanViewModel_CurrentPlan : DesignPricingPlanViewModel
	{
		public DesignPricingPlanViewModel_CurrentPlan()
		{
			Host = new DummyPremiumPlanHost();
			IsCurrentPlan = true;
		}
	}

	public class DesignPricingPlanViewModel_Discount : PricingPlanViewModel
	{
		public DesignPricingPlanViewModel_Discount()
		{
			Host = new DummyPremiumPlanHost();
			Name = Pricing.PremiumPlan_MonthlySubscription;
			Description = Pricing.PremiumPlan_MonthlySubscription_Description;
			Price = PricingHelpers.ToPrice(1000, null);
			PriceBeforeDiscount = PricingHelpers.ToPrice(800, null);
			Discount = "-20%";
			Interval = PricingHelpers.GetString(PaymentInterval.Monthly);
			IsCurrentPlan = false;
			CTA = Pricing.CTA_Subscribe;
		}
	}

	/// <summary>
	/// IPremiumPlanHost whose upgrade command is a DummyCommand; PricingTableViewModel substitutes
	/// it when no host is passed, and the sample plans use it.
	/// </summary>
	public class DummyPremiumPlanHost : IPremiumPlanHost
	{
		public System.Windows.Input.ICommand UpgradeToPremiumPlanCommand { get; set; } = new DummyCommand();
	}
	
	/// <summary>
	/// Holds the three plan view models and the feature list. It has no base type, and its
	/// auto-properties raise no change notifications, so replacing a plan object is not announced.
	/// </summary>
	public class PricingTableViewModel
	{
		public PricingPlanViewModel MonthlyPlan { get; set; }
		public PricingPlanViewModel AnnualPlan { get; set; }
		public PricingPlanViewModel LifetimeAccessPlan { get; set; }
		public List<PremiumFeature> Features { get; set; }

		public string PromotionText { get; set; }
		public bool HasPromotion { get; set; }

		public PricingTableViewModel()
		{
		}

		/// <summary>
		/// Order matters here: the plans are built first so the expiry step can strip their
		/// discounts, and the current-plan flags are set last.
		/// </summary>
		public PricingTableViewModel(PricingTableModel model, IPremiumPlanHost host)
		{
			// A null host is replaced by a DummyPremiumPlanHost so every plan gets a non-null
			// Host.
			if (host == null)
				host = new DummyPremiumPlanHost();

			MonthlyPlan = new PricingPlanViewModel(model.MonthlySubscription, PremiumPlan.MonthlySubscription, host);
			AnnualPlan = new PricingPlanViewModel(model.AnnualSubscription, PremiumPlan.AnnualSubscription, host);
			LifetimeAccessPlan =
				new PricingPlanViewModel(model.LifetimeAccess, PremiumPlan.LifetimeAccess, host);
			Features = PremiumFeature.GetFeaturesComparison(model.Library_TotalTabsCount, model.Library_FreeTabsCount);

			PromotionText = model.PromotionText;
			// A null expiration date means the discount is kept. Once UtcNow reaches the date, the
			// promotion text is cleared and each plan reverts to its pre-discount price through
			// RemoveDiscount.
			if (model.DiscountExpirationDate is not null && DateTime.UtcNow >= model.DiscountExpirationDate)
			{
				PromotionText = "";
				MonthlyPlan.RemoveDiscount();
				AnnualPlan.RemoveDiscount();
				LifetimeAccessPlan.RemoveDiscount();
			}

			HasPromotion = model.HasDiscount;
			SelectCurrentPlan(model.CurrentPlan);
		}

		/// <summary>
		/// Each plan compares against its own distinct PremiumPlan, so at most one of the three
		/// flags ends true, and none does when currentPlan matches none of the three.
		/// </summary>
		public void SelectCurrentPlan(PremiumPlan currentPlan)
		{
			MonthlyPlan.SetIsCurrentPlan(currentPlan);
			AnnualPlan.SetIsCurrentPlan(currentPlan);
			LifetimeAccessPlan.SetIsCurrentPlan(currentPlan);
		}

		public bool HasCurrentPlan()
		{
			return MonthlyPlan.IsCurrentPlan || AnnualPlan.IsCurrentPlan || LifetimeAccessPlan.IsCurrentPlan;
		}
	}

	public class DesignPricingTableViewModel : PricingTableViewModel
	{
		public DesignPricingTableViewModel()
		{
			SetDesignData(null);
		}

		/// <summary>
		/// Builds sample models with the given discount (null for none), wraps them with one shared
		/// dummy host, and marks the annual plan as current.
		/// </summary>
		protected void SetDesignData(DiscountModel discount)
		{
			var monthly = new PricingPlanModel(PremiumPlan.MonthlySubscription,
				Pricing.PremiumPlan_MonthlySubscription,
				Pricing.PremiumPlan_MonthlySubscription_Description, 1000, discount);

			var annual = new PricingPlanModel(PremiumPlan.AnnualSubscription,
				Pricing.PremiumPlan_AnnualSubscription, PricingHelpers.GetAnnualSubDescription(6000, 1000), 6000, discount);

			var lifetime = new PricingPlanModel(PremiumPlan.LifetimeAccess, Pricing.PremiumPlan_LifetimeAccess,
				Pricing.PremiumPlan_LifetimeAccess_Description, 24900, discount);

			var host = new DummyPremiumPlanHost();
			MonthlyPlan = new PricingPlanViewModel(monthly, PremiumPlan.MonthlySubscription, host);
			AnnualPlan = new PricingPlanViewModel(annual, PremiumPlan.AnnualSubscription, host);
			LifetimeAccessPlan = new PricingPlanViewModel(lifetime, PremiumPlan.LifetimeAccess, host);

			HasPromotion = false;
			PromotionText = "";
			SelectCurrentPlan(PremiumPlan.AnnualSubscription);
			Features = Core.PremiumFeature.GetFeaturesComparison(351, 153);
		}
	}

	public class DesignPricingTableViewModel_Discount : DesignPricingTableViewModel
	{
		/// <summary>
		/// The base constructor has already run SetDesignData(null); calling it again with a
		/// discount replaces all three plans, and the promotion text is then filled with today's
		/// date.
		/// </summary>
		public DesignPricingTableViewModel_Discount()
		{
			var discount = new DiscountModel(0, 20);
			SetDesignData(discount);
			PromotionText = string.Format(Pricing.PromotionText_Default, CultureManager_Core.GetCultureFormattedDate(DateTime.Now, false));
			HasPromotion = true;
			Features = Core.PremiumFeature.GetFeaturesComparison(351, 153);
		}
	}
}
