/*
 * Backs a delete-account dialog that asks for the password: the caller runs HasError before
 * proceeding, which turns a blank or whitespace-only password into a required-field error.
 */
using Renroza.Core.Localization;
using System;

namespace Renroza.ViewModels
{
    public class DeleteAccountDialogViewModel : ErrorBaseViewModel, IDialogContent
    {
        private string mht;

        public string Password
        {
            get { return mht; }
            set
            {
                if (string.Equals(mht, value, StringComparison.Ordinal))
                {
                    return;
                }
                mht = value;
                OnPasswordChanged();
                OnPropertyChanged(nameof(Password));
            }
        }

        public DeleteAccountDialogViewModel()
        {

        }

        private void OnPasswordChanged()
        {
            // Only a non-empty entry clears the error, so emptying the field again leaves the
            // required-field error visible until the next check.
            if (!string.IsNullOrEmpty(Password))
                ClearError(nameof(Password));
        }

        /// <summary>
        /// Clears the errors, adds the required-field error on blank input and returns whether any
        /// error is set.
        /// </summary>
        public bool HasError()
        {
            ClearAllErrors();
            // Whitespace-only input such as "   " counts as blank, and the password itself is not
            // trimmed.
            if (string.IsNullOrEmpty(Password) || string.IsNullOrWhiteSpace(Password))
                AddError(nameof(Password), Common.Field_FieldRequired);
            return HasErrors;
        }
    }
}
