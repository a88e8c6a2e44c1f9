namespace Renroza.ViewModels;

/// <summary>
/// Tab header that can take dropped files and shows a count.
/// </summary>
public class MyTabsTabItem : TabItemWithNotifications, IDragDropTarget
{
    public MyTabsPage Tab
    {
        get;
        set => SetField(ref field, value);
    }
    public string Icon
    {
        get;
        set => SetField(ref field, value);
    }
    public int Count
    {
        get;
        set => SetField(ref field, value);
    }
    public bool IsDraggedOver
    {
        get;
        set => SetField(ref field, value);
    }
    
    
    /// <summary>
    /// Only file entries can be dropped, and only onto the personal tablatures or Trash tabs; other sources
    /// and tabs refuse.
    /// </summary>
    public bool CanDropItem(IDragDropSource source)
    {
        return source is LocalFileViewModel && ( Tab == MyTabsPage.PersonalTablatures || Tab == MyTabsPage.Trash);
    }
}
