/*
 * An overlay control that draws nothing itself and ignores input; each render pass calls the
 * delegate given at construction with the drawing context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using System;

namespace Renroza.Views;

public class TablatureLayer : Control
{
    private readonly Action<DrawingContext> _render;

    public TablatureLayer(Action<DrawingContext> render)
    {
        _render = render;

        // Make sure rendering isn't clipped
        ClipToBounds = false;
        IsHitTestVisible = false; // Don't block input to grid underneath
        Focusable = false;
        // Stretching fills the parent's layout slot, so the delegate can draw across all of it.
        HorizontalAlignment = HorizontalAlignment.Stretch;
        VerticalAlignment = VerticalAlignment.Stretch;
    }

    public override void Render(DrawingContext context)
    {
        _render(context);
    }
}
