/*
 * Reloads account data through the user manager, compares the plan before and after, and reports
 * the outcome in toasts. RefreshCommand runs RefreshAsync, which raises IsClosing, waits up to
 * five seconds for the reload, picks a toast, and then flips RequestClose so a bound view sees a
 * change. The parameterless constructor leaves both managers null and the command unset, so only a
 * subclass that replaces RefreshAsync can work with it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Services;
using Renroza.Services.Notification;

namespace Renroza.ViewModels;

public class BrowserRedirectionViewModel : BaseViewModel, IDialogContent
{
    private readonly UserManager _userManager;
    private readonly ToastManager _toastManager;
    
    private bool _redirectingToBrowser;
    public bool RedirectingToBrowser
    {
        get => _redirectingToBrowser;
        set
        {
            if (_redirectingToBrowser == value) return;
            _redirectingToBrowser = value;
            OnPropertyChanged(nameof(RedirectingToBrowser));
        }
    }

    private bool _isClosing;
    public bool IsClosing
    {
        get => _isClosing;
        set
        {
            if (_isClosing == value) return;
            _isClosing = value;
            OnPropertyChanged(nameof(IsClosing));
        }
    }
    
    private bool _requestClose;
    public bool RequestClose
    {
        get => _requestClose;
        set
        {
            if (_requestClose == value) return;
            _requestClose = value;
            OnPropertyChanged(nameof(RequestClose));
        }
    }
    
    private ICommand _refreshCommand;
    public ICommand RefreshCommand
    {
        get => _refreshCommand;
        set
        {
            if (Equals(_refreshCommand, value)) return;
            _refreshCommand = value;
            OnPropertyChanged(nameof(RefreshCommand));
        }
    }
    
    public BrowserRedirectionViewModel() {}
    
    public BrowserRedirectionViewModel(UserManager userManager, ToastManager toastManager)
    {
        _userManager = userManager;
        _toastManager = toastManager;
        
        // Starts in the redirecting state.
        RedirectingToBrowser = true;
        RefreshCommand = new AsyncCommand(RefreshAsync, true);
    }
    
    public virtual async Task RefreshAsync()
    {
        IsClosing = true;
        
        var lastPlan = _userManager.CurrentPlan;
        // The token cancels itself after five seconds, which bounds how long the reload can wait;
        // it is disposed when the method returns.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        
        if (await _userManager.RefreshUserDataAsync(cts.Token))
        {
            var newPlan = _userManager.CurrentPlan;
            // An unchanged plan shows no toast at all; only a failed reload shows the error toast.
            if (newPlan != lastPlan)
            {
                if (newPlan.IsSubscription())
                {
                    _toastManager.Success(UserAccount.UpgradeToPremium_Success_Subscription, UserAccount.UpgradeToPremium_Success, 8, 450);
                }
                else
                {
                    _toastManager.Success(UserAccount.UpgradeToPremium_Success, 4);
                }
            }
        }
        else
        {
            _toastManager.Error(UserAccount.UpgradeToPremium_Fail, 0, 450);
        }
        
        // Toggled rather than set to true because the setter ignores equal values; flipping raises
        // a change notification on every call, including the second.
        RequestClose = !RequestClose;
    }
}
