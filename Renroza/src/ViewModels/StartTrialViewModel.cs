/*
 * Trial dialog content: Title is the trial message formatted with the day count, Features comes
 * from PremiumFeature.GetTrialFeatures, and the parameterless constructor chains to fixed sample
 * arguments.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System.Collections.Generic;

namespace Renroza.ViewModels
{
	public class StartTrialViewModel : IDialogContent
	{
		public string Title { get; set; }
		public List<string> Features { get; }

		public StartTrialViewModel() : this(30, 389)
		{
		}

		public StartTrialViewModel(int trialDays, int tabsCount)
		{
			Title = string.Format(UserAccount.Trial_Dialog_Title, trialDays);
			Features = PremiumFeature.GetTrialFeatures(tabsCount);
		}
	}
}
