/*
 * Dialog that lets the user set a username and submit it to the server. ConfirmAsync first runs
 * HasError, then posts the trimmed name; on success it stores the returned user through
 * UserManager and sets Ok. A bad-request reply shows the server's first error under the Username
 * field, while other failures go to a notification.
 */
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;
using Renroza.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class UpdateUsernameViewModel : ErrorBaseViewModel, IDialogContent
    {
        private readonly ApiClient _apiClient;
        private readonly UserManager _userManager;

        private string mhu = "";

        public string Username
        {
            get { return mhu; }
            set
            {
                if (string.Equals(mhu, value, StringComparison.Ordinal))
                {
                    return;
                }
                mhu = value;
                OnUsernameChanged();
                OnPropertyChanged(nameof(Username));
            }
        }

        private bool mhv;

        public bool Ok
        {
            get { return mhv; }
            set
            {
                if (mhv == value)
                {
                    return;
                }
                mhv = value;
                OnPropertyChanged(nameof(Ok));
            }
        }

        private bool mhw;

        public bool Loading
        {
            get { return mhw; }
            set
            {
                if (mhw == value)
                {
                    return;
                }
                mhw = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Message shown by default; because it is a settable property, the shown text can be
        /// swapped.
        /// </summary>
        private string? mhx = UserAccount.Dialog_UsernameMissing_Message_Publish;

        public string? Text
        {
            get { return mhx; }
            set
            {
                if (string.Equals(mhx, value, StringComparison.Ordinal))
                {
                    return;
                }
                mhx = value;
                OnPropertyChanged(nameof(Text));
            }
        }


        private ICommand? mhy;

        public ICommand? ConfirmCommand
        {
            get { return mhy; }
            set
            {
                if (Equals(mhy, value))
                {
                    return;
                }
                mhy = value;
                OnPropertyChanged(nameof(ConfirmCommand));
            }
        }

        /// <summary>
        /// Leaves the API client and user manager unset and binds a DummyCommand, so only the other
        /// constructor can submit.
        /// </summary>
        public UpdateUsernameViewModel()
        {
            ConfirmCommand = new DummyCommand();
        }

        public UpdateUsernameViewModel(ApiClient apiClient, UserManager userManager)
        {
            _apiClient = apiClient;
            _userManager = userManager;

            ConfirmCommand = new AsyncCommand(ConfirmAsync);
        }

        private async Task ConfirmAsync()
        {
            if (HasError())
                return;

            // The name is sent as the request body, and the reply is read as a UserModel through
            // JsonContext.Default.UserModel.
            var res = await _apiClient.PostAsync<UserModel>("api/update-username", JsonContext.Default.UserModel, Username);
            if (!res.IsSuccess)
            {
                if (res.IsBadRequest)
                {
                    var error = res.GetFirstError();
                    AddError(nameof(Username), error);
                }
                else
                    NotificationHelpers.Notify(res);
                return;
            }
            // Ok is raised only after the stored user has been updated, never after a failed
            // request.
            await _userManager.UpdateUserAsync(res.Content);

            Ok = true;
        }

        private void OnUsernameChanged()
        {
            // Only a non-empty name clears the error, so an emptied field keeps the required-field
            // error.
            if (!string.IsNullOrEmpty(Username))
                ClearError(nameof(Username));
        }

        public bool HasError()
        {
            ClearAllErrors();

            // Trimming writes back through the setter, so "  bob " becomes "bob" in both the field
            // and the request; null or all-space input becomes "" and gets the required-field
            // error.
            Username = Username?.Trim() ?? "";
            if (string.IsNullOrEmpty(Username))
                AddError(nameof(Username), Common.Field_FieldRequired);
            return HasErrors;
        }
    }
}
