/*
 * Click host that ignores every click reported by an item.
 */
namespace Renroza.ViewModels;

public class DummyClickableItemHost : IClickableItemHost
{
    public void OnItemClicked(IClickableItem item, bool shiftPressed, bool metaPressed)
    {
        
    }
}
