/*
 * Clickable item whose default Click forwards to its host, which must be set first.
 */
namespace Renroza.ViewModels;

public interface IClickableItem
{
    IClickableItemHost ClickableHost { get; set; }

    void Click(bool shiftPressed, bool metaPressed)
    {
        ClickableHost.OnItemClicked(this, shiftPressed, metaPressed);
    }
}
