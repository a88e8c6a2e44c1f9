/*
 * Two view contracts: one restores a scroll offset, the other is told when a child flyout opens or
 * closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Renroza.Core;

namespace Renroza.Views;

public interface IScrollRestorable { void RestoreScroll(Vector offset); }

public interface IFlyoutHackHost
{
    void OnChildFlyoutOpen();
    void OnChildFlyoutClosed();
}
