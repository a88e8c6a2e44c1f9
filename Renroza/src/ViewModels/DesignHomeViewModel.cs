/*
 * Design-time home screen that starts on the Explore entry and swaps in design page models by menu
 * selection, without a page factory or notification bus. The selection is assigned before its
 * change handler is registered, and later changes go through that handler to the overridden page
 * load.
 */
using Renroza.Localization;
using System.Threading.Tasks;
using System;
using Renroza.Services;

namespace Renroza.ViewModels;

public class DesignHomeViewModel : HomeViewModel
{
    public DesignHomeViewModel() : base()
    {
        CreateCommand = new DummyCommand();
        
        // Index 3 is the Courses entry, given the order in which the base fills the list: MyTabs,
        // Handpans, Explore, Courses, UserAccount.
        MainMenuItems[3].NotificationsCount = 2;

        SelectedMainMenuItem = GetMenuItem(HomePage.Explore);
        AddValueChangedHandler(nameof(SelectedMainMenuItem), () => LoadCurrentPageAsync());
    }
    
    //Virtual for the design implementation.
    protected override async Task LoadCurrentPageAsync()
    {
        // Courses has no case, so selecting it leaves CurrentPage as it was; unlike the base load,
        // the old page is not disposed and counts are not cleared.
        switch (SelectedMainMenuItem.Page)
        {
            case HomePage.Home:
                CurrentPage = new DesignHomeHomeViewModel();
                break;
            case HomePage.MyTabs:
                CurrentPage = new DesignMyTabsViewModel();
                break;
            case HomePage.Handpans:
                CurrentPage = new DesignHandpanCollectionViewModel();
                break;
            case HomePage.Explore:
                CurrentPage = new DesignTabLibraryViewModel();
                break;
            case HomePage.UserAccount:
                CurrentPage = new DesignUserAccountViewModel();
                break;
        }

        await Task.CompletedTask;
    }
}
