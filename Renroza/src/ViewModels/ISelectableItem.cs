/*
 * Selectable item whose default Select stores IsSelected before telling the host, so the host
 * reads the new state.
 */
namespace Renroza.ViewModels;

public interface ISelectableItem
{
    ISelectableItemHost SelectableHost { get; set; }
    
    bool IsSelected { get; set; }

    void Select(bool select, bool shiftPressed, bool metaPressed)
    {
        IsSelected = select;
        
        SelectableHost.OnItemSelectedChanged(this, shiftPressed, metaPressed);
    }
}
