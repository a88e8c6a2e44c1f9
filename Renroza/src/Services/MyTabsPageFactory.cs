/*
 * Turns a My Tabs tab into its page view model by resolving it from the service provider, so how
 * long each page lives depends on how the container registered that type.
 */
using Microsoft.Extensions.DependencyInjection;
using Renroza.ViewModels;
using System;

namespace Renroza.Services;

public class MyTabsPageFactory
{
    readonly IServiceProvider _serviceProvider;

    public MyTabsPageFactory(IServiceProvider provider)
    {
        _serviceProvider = provider;
    }

    /// <summary>
    /// Maps each tab of My Tabs to its page; every call gives a new page.
    /// </summary>
    public MyTabsPageViewModel GetPage(MyTabsPage page)
    {
        switch (page)
        {
            case MyTabsPage.PersonalTablatures:
                // GetRequiredService throws when the type is not registered, rather than returning
                // null.
                return _serviceProvider.GetRequiredService<FileExplorerViewModel>();

            case MyTabsPage.Trash:
                return _serviceProvider.GetRequiredService<TrashViewModel>();

            case MyTabsPage.PublishedTabs:
                return _serviceProvider.GetRequiredService<PublishedTabsViewModel>();

            // Any MyTabsPage value without a case here throws instead of returning a page.
            default:
                throw new Exception($"Page {page} doesn't exist.");
        }
    }
}
