/*
 * Maps a HomePage value to its view model, resolved from the dependency injection container, so
 * callers get a HomePageViewModel by enum value without naming concrete types.
 */
using Microsoft.Extensions.DependencyInjection;
using Renroza.ViewModels;
using System;

namespace Renroza.Services;

public class HomePageFactory
{
    readonly IServiceProvider _serviceProvider;

    public HomePageFactory(IServiceProvider provider)
    {
        _serviceProvider = provider;
    }

    /// <summary>
    /// Whether each call yields a fresh or shared instance depends on how each view model was
    /// registered with the container.
    /// </summary>
    public HomePageViewModel GetPage(HomePage page)
    {
        switch (page)
        {
            case HomePage.Home:
                // GetRequiredService throws when the type is not registered instead of returning
                // null.
                return _serviceProvider.GetRequiredService<HomeHomeViewModel>();

            case HomePage.MyTabs:
                return _serviceProvider.GetRequiredService<MyTabsViewModel>();

            case HomePage.Handpans:
                return _serviceProvider.GetRequiredService<HandpanCollectionViewModel>();

            case HomePage.Explore:
                return _serviceProvider.GetRequiredService<TabLibraryViewModel>();
            
            case HomePage.Courses:
                return _serviceProvider.GetRequiredService<CoursePresenterViewModel>();

            case HomePage.UserAccount:
                return _serviceProvider.GetRequiredService<UserAccountViewModel>();

            // Any enum value without a case, including integers cast to HomePage, ends here.
            default:
                throw new Exception($"Page {page} doesn't exist.");
        }
    }
}
