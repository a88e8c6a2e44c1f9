using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Renroza;

/// <summary>
/// An element that can react to a drag over event.
/// </summary>
public interface IDragDropTarget {
	/// <summary>
	/// The source passed here is read from the drag data, so it can be null when the data carries
	/// no item in the custom format.
	/// </summary>
	bool CanDropItem(IDragDropSource source);

	bool IsDraggedOver { get; set; }

	/// <summary>
	/// Called by <see cref="DragAndDropComponent"/> when an item is dragged over this element.
	/// </summary>
	void OnDragEnter() => IsDraggedOver = true;

	/// <summary>
	/// Called by <see cref="DragAndDropComponent"/> when the dragged item stops being over
	/// this element.
	/// </summary>
	void OnDragLeave() => IsDraggedOver = false;
}

/// <summary>
/// An element that can initiate a drag and drop action.
/// </summary>
public interface IDragDropHost {

	/// <summary>
	/// Called by <see cref="DragAndDropComponent"/> when a pointer down event occurs. Should indicate
	/// whether the event is within a valid <see cref="IDragDropSource"/> and the host is ready to
	/// initiate a drag action.
	/// </summary>
	bool CanStartDragDropOperation(IDragDropSource source);

	/// <summary>
	/// Called by <see cref="DragAndDropComponent"/> once a drag and drop operation ends with
	/// the item currently being dragged being dropped at the location of the <paramref name="target"/>
	/// element.
	/// </summary>
	void TryDrop(IDragDropSource source, IDragDropTarget? target);

	/// <summary>
	/// Called by <see cref="DragAndDropComponent"/> when a drag-drop operation is about to start.
	/// </summary>
	void OnDragDropOperationStarted(IDragDropSource draggedItem) { }
	/// <summary>
	/// Called after the drag operation completes, whether or not a drop happened; the default
	/// implementations of both hooks do nothing.
	/// </summary>
	void OnDragDropOperationEnded(IDragDropSource source) { }
}

public partial class DragAndDropComponent {

	/// <summary>
	/// Key under which the dragged source is stored in the drag data; DragOver and Drop read it
	/// back with the same key.
	/// </summary>
	const string _customDataFormat = "drag-drop-item-format";

	private IDragDropSource? _dragSourceItem;
	private IDragDropTarget? _draggedOverItem;

	private Point _dragOrigin;
	private Rect _triggerBox;
	/// <summary>
	/// Half the side of the square the pointer must leave before a drag starts; with the default 10
	/// the box is 20 by 20 around the press point.
	/// </summary>
	private double _triggerDistance;

	private Control? _ghostItem;

	public DragAndDropComponent(InputElement host, Control? ghostItem = null, double triggerDistance = 10) {
		// Expects the host element to have a view model (can be non-reactive) that conforms to IDragDropHost
		_host = host;
		_triggerDistance = triggerDistance;
		_ghostItem = ghostItem;
		host.PointerMoved += Host_PointerMoved;
		host.AddHandler(InputElement.PointerReleasedEvent, Host_PointerReleased, handledEventsToo: true);
		host.AddHandler(InputElement.PointerPressedEvent, Host_PointerPressed, handledEventsToo: true);
		host.AddHandler(DragDrop.DragOverEvent, DragOver);
		host.AddHandler(DragDrop.DropEvent, Drop);
		DragDrop.SetAllowDrop(host, true);
	}

	/// <summary>
	/// Records a pending drag only; no drag starts until the pointer leaves the trigger box in
	/// Host_PointerMoved.
	/// </summary>
	private void Host_PointerPressed(object? sender, PointerPressedEventArgs e) {
		if (AvaloniaHelpers.IsRightClick(e))
			return;
		// Only do something if the drag and drop component is the only one listening
		// to the event (drag-scroll uses pointer captures).

		if (e.Pointer.Captured is not Visual source || source.DataContext is not IDragDropSource item || _host.DataContext is not IDragDropHost host || !host.CanStartDragDropOperation(item))
			return;
		_dragSourceItem = item;
		_dragOrigin = e.GetPosition(_host);
		_triggerBox = new Rect(_dragOrigin.X - _triggerDistance, _dragOrigin.Y - _triggerDistance, 2 * _triggerDistance, 2 * _triggerDistance);
	}

	/// <summary>
	/// Async void because it awaits the whole drag; the fields it reads after the await may have
	/// been changed by other handlers meanwhile.
	/// </summary>
	private async void Host_PointerMoved(object? sender, PointerEventArgs e) {
		if (_dragSourceItem is not null) {
			var p = e.GetPosition(_host);
			// Inside the box the press is still treated as a click, so small jitters never start a
			// drag.
			if (!_triggerBox.Contains(p)) {
				var data = new DataObject();
				data.Set(_customDataFormat, _dragSourceItem);
				if (_ghostItem is not null) {
					// The ghost is positioned through its top-left margin, so it follows the
					// pointer only when laid out at the host's origin.
					_ghostItem.Margin = new Thickness(p.X, p.Y, 0, 0);
					_ghostItem.IsVisible = true;
				}
				(_host as IDragDropHost)?.OnDragDropOperationStarted(_dragSourceItem);
				(_host.DataContext as IDragDropHost)?.OnDragDropOperationStarted(_dragSourceItem);
				// Resolves only when the drag ends, so the cleanup below runs exactly once per
				// drag.
				await DragDrop.DoDragDrop(e, data, DragDropEffects.Move);
				(_host as IDragDropHost)?.OnDragDropOperationEnded(_dragSourceItem);
				(_host.DataContext as IDragDropHost)?.OnDragDropOperationEnded(_dragSourceItem);
				if (_ghostItem is not null) _ghostItem.IsVisible = false;
				// Clearing the highlight before nulling the field keeps a target from staying
				// marked as dragged over.
				_draggedOverItem?.OnDragLeave();
				_draggedOverItem = null;
				_dragSourceItem = null;
			}
		}
	}

	/// <summary>
	/// Registered with handledEventsToo so a release always clears the pending drag, even if
	/// another handler took the event.
	/// </summary>
	private void Host_PointerReleased(object? sender, PointerReleasedEventArgs e) {

		_draggedOverItem?.OnDragLeave();
		_dragSourceItem = null;
		_draggedOverItem = null;
	}

	private void DragOver(object? sender, DragEventArgs e) {
		// Every DragOver clears the previous target first, so at most one target is highlighted at
		// a time.
		_draggedOverItem?.OnDragLeave();
		_draggedOverItem = null;
		// Defaults to None so dropping is refused unless a target below accepts the item.
		e.DragEffects = DragDropEffects.None;
		if (_ghostItem is not null) {
			var p = e.GetPosition(_host);
			_ghostItem.Margin = new Thickness(p.X, p.Y, 0, 0);
		}
		if (e.Source is Visual source) {
			if (source.DataContext is IDragDropTarget target) {
				var draggedItem = e.Data.Get(_customDataFormat) as IDragDropSource;
				if (target.CanDropItem(draggedItem)) {
					_draggedOverItem = target;
					target.OnDragEnter();
					e.DragEffects = DragDropEffects.Move;
				}
			}
		}
	}

	/// <summary>
	/// Drops on visuals without an IDragDropTarget data context are ignored, and TryDrop is never
	/// called.
	/// </summary>
	private void Drop(object? sender, DragEventArgs e) {
		if (e.Source is Visual source) {
			if (source.DataContext is IDragDropTarget dropTarget) {
				if (_host.DataContext is not IDragDropHost host)
					return;
				var sourceItem = e.Data.Get(_customDataFormat) as IDragDropSource;
				host.TryDrop(sourceItem!, dropTarget);
			}
		}
	}
}
