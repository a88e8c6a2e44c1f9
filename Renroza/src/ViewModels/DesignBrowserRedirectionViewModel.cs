/*
 * Gives the designer a working refresh button: RefreshAsync shows the closing state for one second
 * without calling any service.
 */
using System.Threading.Tasks;
using Renroza.Core;

namespace Renroza.ViewModels;

public class DesignBrowserRedirectionViewModel : BrowserRedirectionViewModel
{
    public DesignBrowserRedirectionViewModel() : base()
    {
        // Set here because the base parameterless constructor creates no command.
        RefreshCommand = new AsyncCommand(RefreshAsync, true);
    }
    
    public override async Task RefreshAsync()
    {
        IsClosing = true;
        await Task.Delay(1000);
        IsClosing = false;
    }
}
