/*
 * Design-time menu item with a fixed header, icon name and two notifications.
 */
namespace Renroza.ViewModels;

public class DesignHomeMenuItemViewModel : HomeMenuItemViewModel
{
    public DesignHomeMenuItemViewModel()
    {
        Header = "Song library";
        IconName = "magnifying-glass";
        NotificationsCount = 2;
    }
}
