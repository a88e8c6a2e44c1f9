/*
 * Selection host that ignores every selection change reported by an item.
 */
namespace Renroza.ViewModels;

public class DummySelectableItemHost : ISelectableItemHost
{
    public void OnItemSelectedChanged(ISelectableItem item, bool shiftPressed, bool metaPressed)
    {
        
    }
}
