using Renroza.ViewModels;
using System;
using System.Threading.Tasks;

namespace Renroza;

/// <summary>
/// Ping/pong implementation of navigation requests and fulfillment.
/// Specialized in view swapping of non-uniform content architecture.
/// </summary>
public static class NavigationService
{
    /// <summary>
    /// Holds only one handler; each registration replaces the one before.
    /// </summary>
    private static Func<AppPage, Task<BaseViewModel>> NavigationRequestedAsync;

    /// <summary>
    /// Delegates pong to any logic that can provide page instruction.
    /// </summary>
    public async static Task<BaseViewModel> NavigateAsync(AppPage page)
    {
        // Throws NullReferenceException if HandleNavigation has not been called yet.
        return await NavigationRequestedAsync(page);
    }

    /// <summary>
    /// Registers the logic that fulfills navigation requests.
    /// </summary>
    public static void HandleNavigation(Func<AppPage, Task<BaseViewModel>> func)
    {
        NavigationRequestedAsync = func;
    }
}
