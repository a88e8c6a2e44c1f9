namespace Renroza.ViewModels;

/// <summary>
/// How the tablature view scrolls to a new selection, vertically and horizontally.
/// </summary>
public enum ScrollBehavior
{
    /// <summary>Scrolls only as far as needed to show the selection.</summary>
    Default,
    /// <summary>Brings the selection into view if any part of it is hidden.</summary>
    EnsureVisible,
    /// <summary>Puts the selection at the start of the viewport.</summary>
    ViewportStart,
    /// <summary>Leaves the viewport where it is.</summary>
    ViewportNone,
    /// <summary>Jumps to the selection without animation.</summary>
    Immediate,
}
