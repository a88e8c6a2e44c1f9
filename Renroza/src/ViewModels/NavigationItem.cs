/*
 * Holds a page view model together with its name and a scroll offset, all set through the
 * constructor.
 */
namespace Renroza.ViewModels;

public class NavigationItem<T> where T : BaseViewModel
{
    public T Page;
    public string PageName;
    public double ScrollOffset;
    public NavigationItem(T page, string pageName, double scrollOffset)
    {
        Page = page;
        PageName = pageName;
        ScrollOffset = scrollOffset;
    }
}
