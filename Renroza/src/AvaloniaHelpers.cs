using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;


namespace Renroza;

/// <summary>
/// Tree lookup, scroll-position and pointer helpers shared by views.
/// </summary>
public static class AvaloniaHelpers
{
    /// <summary>
    /// One of the most useful extension methods for Avalonia!
    /// Easily get the closest parent of type you're looking for
    /// </summary>
    /// <typeparam name="T">The visual you're trying to find, eg: Window</typeparam>
    /// <param name="visual">The closest visual that might contain this</param>
    /// <param name="includeSelf">Whether to include self in the search or not</param>
    public static T? FindAncestorOfType<T>(this Visual visual, bool includeSelf = false) where T : class
    {
        // Extension calls on a null receiver land here instead of throwing, so callers can chain
        // without checking.
        if (visual == null)
            return default;

        // Walks the logical Parent chain of StyledElement, not the visual tree, so controls in
        // popups or templates resolve through their logical owner.
        StyledElement? current = includeSelf ? visual : visual.Parent;
        while (current != null)
        {
            if (current is T t)
                return t;

            current = current.Parent;
        }

        return default;
    }

    public static bool HasAnyFlag(this KeyModifiers modifiers, KeyModifiers flag)
        => (modifiers & flag) != 0;


    #region Scroll

    /// <summary>
    /// Get the top of the visible area of the ScrollViewer
    /// </summary>
    public static double Top(this ScrollViewer scrollviewer) => scrollviewer.Offset.Y;

    /// <summary>
    /// Get the bottom of the visible area of the ScrollViewer
    /// </summary>
    /// <param name="ratio">The ratio between viewport height and bottom offset - defaults to bottom of viewport (ratio 1)</param>
    public static double Bottom(this ScrollViewer scrollviewer, double ratio = 1) => scrollviewer.Offset.Y + (scrollviewer.Viewport.Height * ratio);

    /// <summary>
    /// Get the left position with an optional ratio
    /// </summary>
    /// <param name="ratio">The ratio between viewport width and left offset - defaults to left of viewport (ratio 0)</param>
    public static double Left(this ScrollViewer scrollviewer, double ratio = 0) => scrollviewer.Offset.X + (scrollviewer.Viewport.Width * ratio);

    /// <summary>
    /// Get the right position of the visible area of the ScrollViewer
    /// </summary>
    /// <param name="ratio">The ratio between viewport width and right offset - defaults to right of viewport (ratio 1)</param>
    public static double Right(this ScrollViewer scrollviewer, double ratio = 1) => scrollviewer.Offset.X + (scrollviewer.Viewport.Width * ratio);


    /// <summary>
    /// Checks if Vertical Scroll is at the bottom or near (if leeway > 0) the bottom
    /// </summary>
    /// <param name="sv">Source instance</param>
    /// <param name="leeway">If leeway > 0, it's possible for this to return true if the viewer is not at actual bottom</param>
    public static bool IsAtBottom(this ScrollViewer sv, double leeway = 0) => sv.Offset.Y >= sv.Extent.Height - sv.Viewport.Height - leeway;

    /// <summary>
    /// Checks if Vertical Scroll is at the top or near (if leeway is > 0) the top
    /// </summary>
    /// <param name="sv">Source instance</param>
    /// <param name="leeway">If leeway > 0, it's possible for this to return true if the viewer is not at actual top</param>
    public static bool IsAtTop(this ScrollViewer sv, double leeway = 0) => sv.Offset.Y <= leeway;

    #endregion

    #region Right Click

    public static bool IsRightClick(this PointerPressedEventArgs e)
    {
        // Position is relative to the event source; only the button properties are read, so the
        // chosen visual does not change the result.
        var point = e.GetCurrentPoint(e.Source as Visual);
        var rightClicked = point.Properties.IsRightButtonPressed;

        // On macOS a Control held with a left click counts as a right click, matching the system
        // context-menu gesture.
        var macOSCtrlClick = OperatingSystem.IsMacOS() &&
                             e.KeyModifiers.HasFlag(KeyModifiers.Control) &&
                             point.Properties.IsLeftButtonPressed;

        return rightClicked || macOSCtrlClick;
    }


    /// <summary>
    /// Returns the platform-appropriate primary modifier:
    ///  • Ctrl on Windows/Linux
    ///  • Cmd on macOS
    /// </summary>
    public static KeyModifiers GetOSKeyModifiers()
       => OperatingSystem.IsMacOS() ? KeyModifiers.Meta : KeyModifiers.Control;
    #endregion
}
