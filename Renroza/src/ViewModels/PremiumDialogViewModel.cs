/*
 * Premium upgrade dialog content: InitializeAsync fetches the pricing table from IPremiumService,
 * reports loading and failure through NoContent, then builds a PricingTableViewModel and
 * preselects the annual plan when the user has no current plan. GetSelectedPlan reads back
 * whichever plan is selected, so InitializeAsync must have succeeded first; before that
 * PricingTable is null and the call throws.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Services;

namespace Renroza.ViewModels
{

	public class PremiumDialogViewModel : BaseViewModel, IDialogContent
	{
		private PricingTableViewModel _pricingTable;

		public PricingTableViewModel PricingTable
		{
			get => _pricingTable;
			set
			{
				if (Equals(_pricingTable, value))
					return;
				_pricingTable = value;
				OnPropertyChanged(nameof(PricingTable));
			}
		}

		private NoContentViewModel _noContent = new NoContentViewModel();

		public NoContentViewModel NoContent
		{
			get => _noContent;
			set
			{
				if (Equals(_noContent, value))
					return;
				_noContent = value;
				OnPropertyChanged(nameof(NoContent));
			}
		}

		private string _trialAvailableText;

		public string TrialAvailableText
		{
			get => _trialAvailableText;
			set
			{
				if (string.Equals(_trialAvailableText, value, StringComparison.Ordinal))
					return;
				_trialAvailableText = value;
				OnPropertyChanged(nameof(TrialAvailableText));
			}
		}

		private bool _useTrial;

		public bool UseTrial
		{
			get => _useTrial;
			set
			{
				if (_useTrial == value)
					return;
				_useTrial = value;
				OnPropertyChanged(nameof(UseTrial));
			}
		}

		private ICommand _refreshCommand;

		public ICommand RefreshCommand
		{
			get => _refreshCommand;
			set
			{
				if (Equals(_refreshCommand, value))
					return;
				_refreshCommand = value;
				OnPropertyChanged(nameof(RefreshCommand));
			}
		}
		
		private readonly IPremiumService _premiumService;

		/// <summary>
		/// Leaves the service null, so InitializeAsync must not run on an instance built this way;
		/// the sample subclasses assign PricingTable directly instead.
		/// </summary>
		public PremiumDialogViewModel()
		{
		}

		public PremiumDialogViewModel(IPremiumService premiumService, int trialDays)
		{
			_premiumService = premiumService;
			// RefreshCommand reruns InitializeAsync, and it is handed to the NoContent error
			// states so a retry repeats the whole load.
			RefreshCommand = new AsyncCommand(InitializeAsync, false);

			// TrialAvailableText stays null unless trialDays is positive; for example, 14 is
			// formatted into the trial message, while 0 leaves it unset.
			if (trialDays > 0)
				TrialAvailableText = string.Format(UserAccount.UpgradeToPremium_ContinueWithTrialPeriod, trialDays);

		}

		public async Task InitializeAsync()
		{
			NoContent.Loading(38);

			var result = await _premiumService.GetPricingTableAsync();
			// On failure the method returns before touching PricingTable, so an earlier table, if
			// any, stays in place; a no-internet result and any other error get different
			// NoContent states.
			if (!result.IsSuccess)
			{
				if (result.Result == ApiRequestResult.NoInternet)
					NoContent.NoInternet(RefreshCommand);
				else
					NoContent.LoadPageError(RefreshCommand);
				return;
			}

			// A null host makes PricingTableViewModel substitute a DummyPremiumPlanHost.
			PricingTable = new PricingTableViewModel(result.Content, null);

			NoContent.IsVisible = false;
			
			// When a plan matches the current subscription nothing is preselected; otherwise the
			// annual plan is.
			if (!PricingTable.HasCurrentPlan())
			{
				PricingTable.AnnualPlan.IsSelected = true;
			}
		}

		/// <summary>
		/// Checks monthly, then annual, then lifetime and returns the first selected plan, or null
		/// when none is selected.
		/// </summary>
		public PremiumPlan? GetSelectedPlan()
		{
			if (PricingTable.MonthlyPlan.IsSelected)
				return PricingTable.MonthlyPlan.Plan;
			else if (PricingTable.AnnualPlan.IsSelected)
				return PricingTable.AnnualPlan.Plan;
			else if (PricingTable.LifetimeAccessPlan.IsSelected)
				return PricingTable.LifetimeAccessPlan.Plan;
			else
				return null;
		}
	}

	public class DesignPremiumDialogViewModel : PremiumDialogViewModel
	{
		public DesignPremiumDialogViewModel()
		{
			PricingTable = new DesignPricingTableViewModel();
		}
	}

	public class DesignPremiumDialogViewModel_Discount : PremiumDialogViewModel
	{
		public DesignPremiumDialogViewModel_Discount()
		{
			PricingTable = new DesignPricingTableViewModel_Discount();
		}
	}
}
