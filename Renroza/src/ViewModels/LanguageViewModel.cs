/*
 * One entry of the language list: DisplayName is the text shown to the user, and Name is the
 * culture name compared against the culture manager's names when selecting. Both setters skip the
 * change notification when the new text is ordinally equal.
 */
using System;

namespace Renroza.ViewModels
{
    public class LanguageViewModel : BaseViewModel
    {
        private string mhj;
        private string mhk;

        public string DisplayName
        {
            get { return mhj; }
            set
            {
                if (string.Equals(mhj, value, StringComparison.Ordinal))
                {
                    return;
                }
                mhj = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public string Name
        {
            get { return mhk; }
            set
            {
                if (string.Equals(mhk, value, StringComparison.Ordinal))
                {
                    return;
                }
                mhk = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public LanguageViewModel()
        {

        }
    }
}
