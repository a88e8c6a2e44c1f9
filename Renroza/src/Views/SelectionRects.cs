/*
 * Holds a list of selection rectangles and one selected-cell rectangle, which starts zero-sized.
 */
using System.Collections.Generic;

namespace Renroza.Views;

public class SelectionRects
{

#nullable disable
    public List<Avalonia.Rect> SelectionRectangles = new();
    public Avalonia.Rect SelectedCell = new(0, 0, 0, 0);
#nullable restore
}
