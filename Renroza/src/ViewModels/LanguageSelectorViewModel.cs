/*
 * Offers the available cultures as a list and preselects the one in use. The constructor copies
 * each culture's display name and name into a LanguageViewModel, then picks the entry whose Name
 * matches the current culture, falling back to the default culture's entry.
 */
using Avalonia.Controls.Notifications;
using Renroza.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renroza.ViewModels
{
    public class LanguageSelectorViewModel : BaseViewModel, IDialogContent
    {
        /// <summary>
        /// Adding items to this list raises no change notification; only replacing the list through
        /// the setter does.
        /// </summary>
        private List<LanguageViewModel> mhd = new List<LanguageViewModel>();

        public List<LanguageViewModel> Languages
        {
            get { return mhd; }
            set
            {
                if (Equals(mhd, value))
                {
                    return;
                }
                mhd = value;
                OnPropertyChanged(nameof(Languages));
            }
        }

        private LanguageViewModel? mhe;

        public LanguageViewModel? SelectedLanguage
        {
            get { return mhe; }
            set
            {
                if (Equals(mhe, value))
                {
                    return;
                }
                mhe = value;
                OnPropertyChanged(nameof(SelectedLanguage));
            }
        }

        public LanguageSelectorViewModel()
        {
            foreach (NotepanCultureData cul in CultureManager_Core.AvailableCultures.Values)
            {
                Languages.Add(new LanguageViewModel
                {
                    DisplayName = cul.DisplayName,
                    Name = cul.Name
                });
            }
            var currentCultureName = CultureManager_Core.CurrentCulture.Name;
            // The fallback Single runs every time, so the default culture must appear exactly once
            // among the available cultures even when the current culture is found; otherwise the
            // constructor throws.
            SelectedLanguage = Languages.FirstOrDefault(x => x.Name == currentCultureName, Languages.Single(x => x.Name == CultureManager_Core.DefaultCulture.Name));
        }
    }
}
