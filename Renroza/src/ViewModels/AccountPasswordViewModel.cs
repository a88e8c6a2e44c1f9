/*
 * Lets the user change the account password: the inherited Value holds the current password, while
 * NewPassword and ConfirmPassword hold the new one. Edit blanks the masked placeholder so the
 * current password can be typed. CancelEdit and a successful ConfirmEditAsync restore the
 * placeholder and empty the new fields. ValidateData checks all three fields before submission,
 * and SetError spreads server messages onto them.
 */
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services;
using System;
using System.Threading.Tasks;

namespace Renroza.ViewModels
{
    public class AccountPasswordViewModel : AccountInformationViewModel
    {
        private string mgw;

        public string NewPassword
        {
            get { return mgw; }
            set
            {
                if (string.Equals(mgw, value, StringComparison.Ordinal))
                {
                    return;
                }
                mgw = value;
                OnNewPasswordChanged();
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        private string mgx;

        public string ConfirmPassword
        {
            get { return mgx; }
            set
            {
                if (string.Equals(mgx, value, StringComparison.Ordinal))
                {
                    return;
                }
                mgx = value;
                OnConfirmPasswordChanged();
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        /// <summary>
        /// Length indicator shown next to the new password; its Boolean is set in
        /// OnNewPasswordChanged and cleared in ResetFields.
        /// </summary>
        private BoolString mgy = new(SignUpValidator.PasswordReq_Length);

        public BoolString CharRequirement
        {
            get { return mgy; }
            set
            {
                if (Equals(mgy, value))
                {
                    return;
                }
                mgy = value;
                OnPropertyChanged(nameof(CharRequirement));
            }
        }

        public AccountPasswordViewModel() : base(UserAccount.Password, "**********", default)
        {

        }

        public AccountPasswordViewModel(Func<string, Task<UserResult>> isValid) : base(UserAccount.Password, "**********", isValid)
        {
            
        }

        protected override void SetError(string errorMessage)
        {
            // Server messages arrive joined by "|", so "A|B" yields two errors, and empty pieces
            // are kept. An invalid current password marks Value with an empty error and shows the
            // text in GenericErrorMessage; any other piece goes under NewPassword.
            foreach (var error in errorMessage.Split("|", StringSplitOptions.None))
            {
                if (string.Equals(error, UserAccount.Message_Error_CurrentPasswordInvalid, StringComparison.OrdinalIgnoreCase))
                {
                    AddError(nameof(Value), "");
                    GenericErrorMessage = error;
                }
                else
                    AddError(nameof(NewPassword), error);
            }
        }

        protected override void SetIsMissing()
        {
            // handled in custom logic
        }

        protected override void Edit(object? parameter)
        {
            base.Edit(parameter);
            ResetFields();
            // Empties the current-password field after ResetFields has put the masked text back,
            // so the user starts from blank.
            Value = "";
        }

        public override void CancelEdit(object? parameter)
        {
            base.CancelEdit(parameter);
            ResetFields();
        }

        protected override async Task ConfirmEditAsync()
        {
            // Fields are reset only on success; on failure they stay filled so the user can
            // correct them.
            if (await ConfirmCoreAsync())
                ResetFields();
        }

        private void ResetFields()
        {
            SetValue("**********");
            NewPassword = "";
            ConfirmPassword = "";
            // Set directly as well, since assigning "" to NewPassword does not run
            // OnNewPasswordChanged when it is already empty.
            CharRequirement.Boolean = false;
        }

        private void OnNewPasswordChanged()
        {
            RemoveError(nameof(NewPassword), Common.Field_FieldRequired);

            // At least 8 characters passes: "abcdefg" (7) leaves the indicator off, while
            // "abcdefgh" (8) turns it on and removes the too-short error.
            CharRequirement.Boolean = NewPassword.Length >= 8;
            if (CharRequirement.Boolean)
                RemoveError(nameof(NewPassword), SignUpValidator.PasswordError_TooShort());
        }

        private void OnConfirmPasswordChanged()
        {
            ClearError(nameof(ConfirmPassword));
        }

        protected override void ValidateData()
        {
            // Errors are rebuilt from scratch and every check runs, so all failing fields show at
            // once rather than only the first.
            ClearAllErrors();

            if (string.IsNullOrEmpty(Value) || string.IsNullOrWhiteSpace(Value))
            {
                AddError(nameof(Value), "");
                GenericErrorMessage = Common.Field_FieldRequired;
            }

            var passErr = SignUpValidator.GetError_Password(NewPassword, false);
            if (passErr != null)
                AddError(nameof(NewPassword), passErr);

            var confirmPassErr = SignUpValidator.GetError_ConfirmPassword(ConfirmPassword, NewPassword);
            if (confirmPassErr != null)
                AddError(nameof(ConfirmPassword), confirmPassErr);
        }
    }
}
