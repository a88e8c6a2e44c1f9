/*
 * A tree view that lets the user drag bundle items onto other items or onto the bundle root, and
 * hands every decision to the EditorModule_BundleManager held as DataContext. A tunnelling press
 * handler records the pressed item, the press position and a box around it, but only when the
 * manager allows dragging that item. OnPointerMoved starts a move drag once the pointer leaves
 * that box, wrapping DoDragDrop with StartDragOperation and EndDragOperation. DragOver and Drop
 * work out the target from the event source and pass source and target to the manager. Selection
 * is applied on release, not on press, and any release clears the pending drag source.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Renroza.ViewModels;

namespace Renroza.Views;

public class CourseTreeView : TreeView
{
    private const string _customDataFormat = "bundle-item-format";

    /// <summary>
    /// Set only after an accepted press, and cleared by a release or a finished drag;
    /// CallDragAction returns early while it is null, so drags that did not start here have no
    /// effect.
    /// </summary>
    private BundleItemViewModel? _dragSourceItem = null;
    private Point _dragOrigin;
    /// <summary>
    /// A square centred on _dragOrigin with half-width _triggerDistance; for example, a press at
    /// (50, 30) gives a box from (40, 20) to (60, 40).
    /// </summary>
    private Avalonia.Rect _triggerBox;
    private const double _triggerDistance = 10;

    /// <summary>
    /// Reuses the stock TreeView theme, so this subclass looks like a plain tree.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TreeView);

    public CourseTreeView()
    {
        AddHandler(DragDrop.DragOverEvent, DragOver);
        AddHandler(DragDrop.DropEvent, Drop);
        DragDrop.SetAllowDrop(this, true);
        AddHandler(PointerPressedEvent, CourseTreeView_PointerPressed, Avalonia.Interactivity.RoutingStrategies.Tunnel);
        // Registered with handledEventsToo, so the pending drag is cleared even when another
        // handler has already marked the release handled.
        AddHandler(PointerReleasedEvent, CourseTreeView_PointerReleased, Avalonia.Interactivity.RoutingStrategies.Bubble | Avalonia.Interactivity.RoutingStrategies.Tunnel, true);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        return; // Selection is handled by the tree view!
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        // Only left or right releases that nothing else handled change the selection; Shift acts
        // as the range flag, the platform command modifier as the toggle flag, and a right release
        // is passed as the last flag.
        if (!e.Handled && e.Source is Visual v && e.InitialPressMouseButton is MouseButton.Left or MouseButton.Right)
        {
            var keymap = Application.Current!.PlatformSettings!.HotkeyConfiguration;
            e.Handled = UpdateSelectionFromEventSource(
                e.Source,
                true,
                (e.KeyModifiers & KeyModifiers.Shift) != 0,
                e.KeyModifiers.HasFlag(keymap.CommandModifiers),
                e.InitialPressMouseButton == MouseButton.Right
            );
        }
    }

    private void CourseTreeView_PointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        _dragSourceItem = null;
    }

    private void CourseTreeView_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.IsRightClick()) // No right click
        {
            return;
        }
        // Attach the drag source item on pointer press (instead of onpointermoved).
        if (e.Pointer.Captured is not Visual v || v.DataContext is not BundleItemViewModel source)
        {
            return;
        }
        if (DataContext is not EditorModule_BundleManager bundleManager
            || !bundleManager.CanStartDragDropOperation(source))
        {
            return;
        }
        _dragSourceItem = source;
        _dragOrigin = e.GetPosition(this);
        _triggerBox = new Avalonia.Rect(_dragOrigin.X - _triggerDistance, _dragOrigin.Y - _triggerDistance, _triggerDistance * 2, _triggerDistance * 2);
    }

    protected override async void OnPointerMoved(PointerEventArgs e)
    {
        if (_dragSourceItem is null)
        {
            return;
        }
        var origin = e.GetPosition(this);
        // Small jitter inside the box does not start a drag.
        if (!_triggerBox.Contains(origin)) // The pointer has left the area of the element where we can start dragging
        {
            DataObject data = new DataObject();
            data.Set(_customDataFormat, _dragSourceItem);
            (this.DataContext as EditorModule_BundleManager)?.StartDragOperation(_dragSourceItem);
            // EndDragOperation runs only after the awaited drag has finished.
            await DragDrop.DoDragDrop(e, data, DragDropEffects.Move);
            (this.DataContext as EditorModule_BundleManager)?.EndDragOperation(_dragSourceItem);
            _dragSourceItem = null;
        }
    }

    private void DragOver(object? sender, DragEventArgs e)
    {
        CallDragAction(e, (manager, source, target) =>
        {
            if (manager.SetDragOverState(source, target))
            {
                // The effect tells the platform whether a drop is allowed at this spot.
                e.DragEffects = DragDropEffects.Move;
            }
            else
            {
                e.DragEffects = DragDropEffects.None;
            }
        });
    }
    private void Drop(object? sender, DragEventArgs e)
    {
        CallDragAction(e, (manager, source, target) =>
        {
            manager.Drop(source, target);
        });
    }

    private void CallDragAction(DragEventArgs e, Action<EditorModule_BundleManager, BundleItemViewModel, BundleItemViewModel> action)
    {
        if (this.DataContext is not EditorModule_BundleManager bundleManager
            || _dragSourceItem is null
            || e.Source is not Visual v)
        {
            return;
        }
        BundleItemViewModel? target = null;
        if (v.DataContext is BundleItemViewModel bundleItemTarget)
        {
            target = bundleItemTarget;
        }
        else if (v.DataContext is EditorModule_BundleManager)
        {
            // An area with no item, whose DataContext is the manager itself, targets the bundle
            // root.
            target = bundleManager.Bundle;
        }
        if (target is null)
        {
            // Any other source context gives no target, so nothing is done.
            return;
        }
        action.Invoke(bundleManager, _dragSourceItem!, target);
    }
}
