using System;
using System.ComponentModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Renroza.Services;
using Renroza.Services.Playback;
using Renroza.ViewModels;
using Renroza.Views.Tablature.SceneGraph;

namespace Renroza.Views;

/// <summary>
/// Hosts the scene graph of the editor's tablature (its DataContext is the
/// TablatureEditorViewModel): it lays the bars out in rows at the editor's zoom, draws the note
/// backgrounds, the selection, the staff, the notes and the playback cursor on separate layers,
/// turns clicks, shift-clicks, drags and navigation keys into selections, and redraws what the
/// tablature's redraw signals name.
/// </summary>
public class TablatureRenderer : Panel
{
    private readonly TablatureLayer _backgroundLayer;
    private readonly TablatureLayer _staffLayer;
    private readonly TablatureLayer _notesLayer;
    private readonly TablatureLayer _cursorLayer;

    private TablatureEditorViewModel? _editor;
    private TablatureViewModel? _tablature;
    private ScrollViewer? _scrollViewer;
    private IPlaybackAnimationManager? _playbackAnimation;

    private Vector3? _dragOrigin;
    private Point _dragPoint;

    public TablatureNode Node { get; }

    /// <summary>
    /// Rectangles of the current selection, in unzoomed tablature coordinates.
    /// </summary>
    public SelectionRects SelectionRects { get; private set; } = new();

    /// <summary>
    /// The playback cursor, in unzoomed tablature coordinates; null when nothing plays.
    /// </summary>
    public Rect? CursorRect { get; private set; }

    public static readonly StyledProperty<bool> IsAutoScrollEnabledProperty =
        AvaloniaProperty.Register<TablatureRenderer, bool>(nameof(IsAutoScrollEnabled), true);

    /// <summary>
    /// Off while the user scrolls away during playback; the cursor then no longer pulls the view.
    /// </summary>
    public bool IsAutoScrollEnabled
    {
        get => GetValue(IsAutoScrollEnabledProperty);
        set => SetValue(IsAutoScrollEnabledProperty, value);
    }

    public TablatureEditorViewModel? Editor => _editor;
    public TablatureViewModel Tablature => _editor!.Tablature;
    public TrackViewModel CurrentTrack => Tablature.SelectedTrack!;
    public double ZoomLevel => _editor?.ZoomLevel ?? 1;

    static TablatureRenderer()
    {
        DrawingHelpers.Initialize();
    }

    public TablatureRenderer()
    {
        Focusable = true;
        ClipToBounds = false;
        Background = Brushes.White;

        Node = new FlexibleTablatureNode(this);

        _backgroundLayer = new TablatureLayer(RenderBackgroundLayer);
        _staffLayer = new TablatureLayer(context => RenderZoomed(context, Node.RenderStaff));
        _notesLayer = new TablatureLayer(context => RenderZoomed(context, Node.RenderNotes));
        _cursorLayer = new TablatureLayer(RenderCursorLayer);

        Children.Add(_backgroundLayer);
        Children.Add(_staffLayer);
        Children.Add(_notesLayer);
        Children.Add(_cursorLayer);
    }

    #region Editor and tablature

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        SetEditor(DataContext as TablatureEditorViewModel);
    }

    private void SetEditor(TablatureEditorViewModel? editor)
    {
        if (ReferenceEquals(editor, _editor))
            return;

        if (_editor != null)
            _editor.PropertyChanged -= OnEditorPropertyChanged;

        _editor = editor;

        if (_editor != null)
            _editor.PropertyChanged += OnEditorPropertyChanged;

        SetTablature(_editor?.Tablature);
    }

    private void SetTablature(TablatureViewModel? tablature)
    {
        if (_tablature != null)
            _tablature.PropertyChanged -= OnTablaturePropertyChanged;

        _tablature = tablature;

        if (_tablature != null)
            _tablature.PropertyChanged += OnTablaturePropertyChanged;

        InvalidateAll();
    }

    private bool HasContent => _tablature?.SelectedTrack != null && _tablature.SelectedTrack.Bars.Count > 0;

    private void OnEditorPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The playback engine ends a playback from its audio thread.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => OnEditorPropertyChanged(sender, e));
            return;
        }

        switch (e.PropertyName)
        {
            case nameof(TablatureEditorViewModel.Tablature):
                SetTablature(_editor!.Tablature);
                break;
            case nameof(TablatureEditorViewModel.ZoomLevel):
                InvalidateAll();
                break;
            case nameof(TablatureEditorViewModel.ShowSelection):
                _backgroundLayer.InvalidateVisual();
                break;
            case nameof(TablatureEditorViewModel.Refocus):
                Focus();
                break;
        }
    }

    private void OnTablaturePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (!HasContent)
            return;

        var tablature = _tablature!;
        switch (e.PropertyName)
        {
            case nameof(TablatureViewModel.SelectedTrack):
            case nameof(TablatureViewModel.UpdateLayout):
                InvalidateAll();
                break;
            case nameof(TablatureViewModel.Selection):
                UpdateSelection(true);
                break;
            case nameof(TablatureViewModel.RedrawTempo):
                Node.UpdateTempo();
                InvalidateNodeBounds();
                break;
            case nameof(TablatureViewModel.RedrawSection):
                if (tablature.RedrawSection != null)
                {
                    Node.UpdateSection(tablature.RedrawSection);
                    InvalidateNodeBounds();
                }
                break;
            case nameof(TablatureViewModel.RedrawAnnotation):
                if (tablature.RedrawAnnotation != null)
                {
                    Node.UpdateAnnotation(tablature.RedrawAnnotation);
                    _staffLayer.InvalidateVisual();
                }
                break;
            case nameof(TablatureViewModel.RedrawBars):
                if (tablature.RedrawBars != null)
                {
                    Node.InvalidateBarGeometry(tablature.RedrawBars);
                    InvalidateLayers();
                }
                break;
            case nameof(TablatureViewModel.RedrawNote):
                if (tablature.RedrawNote != null)
                {
                    Node.UpdateNote(tablature.RedrawNote);
                    if (tablature.RedrawNote.RedrawBackground)
                        Node.UpdateNoteBackground(tablature.RedrawNote);
                    InvalidateLayers();
                }
                break;
            case nameof(TablatureViewModel.RedrawAllNotes):
                Node.InvalidateAllNotesGeometries();
                _notesLayer.InvalidateVisual();
                break;
            case nameof(TablatureViewModel.UpdateFontScale):
            case nameof(TablatureViewModel.UpdateDesignProperty):
                // Note texts are cached by size and colour only: a new scale or colour setting
                // needs them built again.
                TablatureNoteDrawing.ResetCache();
                InvalidateAll();
                break;
        }
    }

    /// <summary>
    /// Lays everything out again and redraws it.
    /// </summary>
    public void InvalidateAll()
    {
        Node.InvalidateLayout();
        if (Node is FlexibleTablatureNode flexible)
        {
            foreach (var system in flexible.Systems)
            {
                system.GeometryDirty = true;
                system.SizeDirty = true;
            }
        }
        InvalidateMeasure();
        InvalidateLayers();
    }

    private void InvalidateNodeBounds()
    {
        if (Node.ShouldInvalidateMeasure())
            InvalidateMeasure();
        InvalidateLayers();
    }

    private void InvalidateLayers()
    {
        _backgroundLayer.InvalidateVisual();
        _staffLayer.InvalidateVisual();
        _notesLayer.InvalidateVisual();
        _cursorLayer.InvalidateVisual();
    }

    #endregion

    #region Layout and rendering

    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (var child in Children)
            child.Measure(availableSize);

        if (!HasContent)
            return new Size(0, 0);

        var width = double.IsInfinity(availableSize.Width) ? Bounds.Width : availableSize.Width;
        var size = Node.Measure(new Size(width, double.PositiveInfinity));
        UpdateSelection(false);

        return new Size(width, size.Height * ZoomLevel);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // A new width lays the rows out again.
        if (HasContent && finalSize.Width != Node.Bounds.Width * ZoomLevel)
        {
            Node.InvalidateLayout();
            Node.Measure(new Size(finalSize.Width, double.PositiveInfinity));
            UpdateSelection(false);
        }

        foreach (var child in Children)
            child.Arrange(new Rect(finalSize));

        return finalSize;
    }

    /// <summary>
    /// The visible part of the tablature, in unzoomed coordinates.
    /// </summary>
    public Rect GetViewport()
    {
        var zoom = ZoomLevel;
        if (_scrollViewer != null && _scrollViewer.Viewport.Height > 0)
        {
            var offset = _scrollViewer.Offset;
            var viewport = _scrollViewer.Viewport;
            return new Rect(offset.X / zoom, offset.Y / zoom, viewport.Width / zoom, viewport.Height / zoom);
        }
        return new Rect(0, 0, Bounds.Width / zoom, Bounds.Height / zoom);
    }

    private void RenderZoomed(DrawingContext context, Action<DrawingContext, Rect> render)
    {
        if (!HasContent)
            return;

        using (context.PushTransform(Matrix.CreateScale(ZoomLevel, ZoomLevel)))
        {
            render(context, GetViewport());
        }
    }

    private void RenderBackgroundLayer(DrawingContext context)
    {
        RenderZoomed(context, (ctx, viewport) =>
        {
            Node.RenderStaffBackground(ctx, viewport);

            if (_editor == null || !_editor.ShowSelection)
                return;

            var selectionBrush = FindResource<IBrush>("TablatureSelectionBrush") ?? new SolidColorBrush(Color.FromArgb(60, 70, 130, 230));
            foreach (var rect in SelectionRects.SelectionRectangles)
                ctx.DrawRectangle(selectionBrush, null, rect);

            var cellPen = FindResource<IPen>("SelectedCellBorderPen") ?? new Pen(Brushes.SteelBlue, 2);
            if (SelectionRects.SelectedCell.Width > 0)
                ctx.DrawRectangle(null, cellPen, SelectionRects.SelectedCell);
        });
    }

    private void RenderCursorLayer(DrawingContext context)
    {
        if (CursorRect is not Rect cursor)
            return;

        RenderZoomed(context, (ctx, _) =>
        {
            var brush = FindResource<IBrush>("CursorBrush") ?? Brushes.OrangeRed;
            // A chevron on top, then the line through the staff.
            var chevron = new StreamGeometry();
            using (var g = chevron.Open())
            {
                g.BeginFigure(new Point(cursor.Center.X - 7, cursor.Top), true);
                g.LineTo(new Point(cursor.Center.X + 7, cursor.Top));
                g.LineTo(new Point(cursor.Center.X, cursor.Top + 10));
                g.EndFigure(true);
            }
            ctx.DrawGeometry(brush, null, chevron);
            ctx.DrawRectangle(brush, null, new Rect(cursor.Center.X - RR.Metrics.CursorWidth / 2, cursor.Top + 10, RR.Metrics.CursorWidth, cursor.Height - 10));
        });
    }

    private T? FindResource<T>(string key) where T : class
    {
        return this.TryFindResource(key, out var value) ? value as T : null;
    }

    #endregion

    #region Selection

    private void UpdateSelection(bool scroll)
    {
        var selection = _tablature?.Selection;
        if (selection == null || !HasContent || selection.Track != CurrentTrack || selection.SelectedSubdivision == null)
        {
            SelectionRects = new SelectionRects();
            _backgroundLayer.InvalidateVisual();
            return;
        }

        // The layout must know the rows before the selection is placed in them.
        if (Node.ShouldInvalidateMeasure() && Bounds.Width > 0)
            Node.Measure(new Size(Bounds.Width, double.PositiveInfinity));

        SelectionRects = Node.GetSelectionRectangles(selection);
        _backgroundLayer.InvalidateVisual();

        if (scroll)
            ScrollToSelection(selection);
    }

    private void ScrollToSelection(Selection selection)
    {
        if (_scrollViewer == null || selection.VerticalScrollBehavior == ScrollBehavior.ViewportNone)
            return;

        var viewport = GetViewport();
        if (selection.VerticalScrollBehavior == ScrollBehavior.ViewportStart)
        {
            var system = Node.BringIntoView(selection.SelectedBarIndex, selection.SelectedSubdivisionIndex, selection.SelectedNoteIndex);
            ScrollTo(system.Top);
            return;
        }

        var target = Node.BringIntoView(selection, viewport);
        if (target == default)
            return;

        // Only what is not already in view moves the view.
        if (target.Top < viewport.Top)
            ScrollTo(target.Top);
        else if (target.Bottom > viewport.Bottom)
            ScrollTo(target.Bottom - viewport.Height);
    }

    private void ScrollTo(double unzoomedY)
    {
        if (_scrollViewer == null)
            return;
        _scrollViewer.Offset = new Vector(_scrollViewer.Offset.X, Math.Max(0, unzoomedY * ZoomLevel));
    }

    #endregion

    #region Pointer input

    /// <summary>
    /// The cell under a point given in this control's coordinates, or null outside the staff.
    /// </summary>
    public Vector3? HitTestCell(Point point, bool clipToContent = true)
    {
        if (!HasContent)
            return null;
        var zoom = ZoomLevel;
        return Node.HitTest(new Point(point.X / zoom, point.Y / zoom), clipToContent);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (_editor == null || !HasContent)
            return;

        Focus();
        var point = e.GetCurrentPoint(this);
        var hit = HitTestCell(point.Position);
        if (hit == null)
            return;

        if (_editor.IsPlaying)
        {
            _editor.Playback.PlaybackSeek(hit.SubdivisionIndex);
            e.Handled = true;
            return;
        }

        if (point.Properties.IsRightButtonPressed)
        {
            // The context menu acts on the selection: a click outside it selects the cell first.
            var selection = _editor.Selection;
            bool inSelection = selection != null &&
                               hit.SubdivisionIndex >= selection.FromSubdivisionIndex && hit.SubdivisionIndex <= selection.ToSubdivisionIndex &&
                               hit.NoteIndex >= selection.FromNoteIndex && hit.NoteIndex <= selection.ToNoteIndex;
            if (!inSelection)
                _editor.CellClicked(hit, false);
            return;
        }

        if (!point.Properties.IsLeftButtonPressed)
            return;

        bool shift = e.KeyModifiers.HasFlag(KeyModifiers.Shift);
        _editor.CellClicked(hit, shift);

        if (!shift)
        {
            _dragOrigin = hit;
            _dragPoint = point.Position;
            e.Pointer.Capture(this);
        }
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_editor == null || _dragOrigin == null)
            return;

        var position = e.GetPosition(this);
        var hit = HitTestCell(position, clipToContent: false);
        if (hit == null)
            return;

        // The drag starts once the pointer leaves the cell it was pressed on.
        if (!_editor.IsDragging && hit.SubdivisionIndex == _dragOrigin.SubdivisionIndex && hit.NoteIndex == _dragOrigin.NoteIndex)
            return;

        _editor.IsDragging = true;
        _dragPoint = position;
        var zoom = ZoomLevel;
        SelectionRects = Node.GetSelectionRectangles(_dragOrigin, new Point(position.X / zoom, position.Y / zoom));
        _backgroundLayer.InvalidateVisual();
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (_editor == null || _dragOrigin == null)
            return;

        var origin = _dragOrigin;
        _dragOrigin = null;
        e.Pointer.Capture(null);

        if (!_editor.IsDragging)
            return;

        var zoom = ZoomLevel;
        var (dragStart, dragEnd) = Node.GetDragSelection(origin, new Point(e.GetPosition(this).X / zoom, e.GetPosition(this).Y / zoom));
        _editor.IsDragging = false;
        _editor.EndClickAndDrag(dragStart, dragEnd);
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        if (_dragOrigin == null || _editor == null)
            return;
        _dragOrigin = null;
        if (_editor.IsDragging)
        {
            _editor.IsDragging = false;
            UpdateSelection(false);
        }
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        // Scrolling by hand during playback stops the view from following the cursor.
        if (_editor?.IsPlaying == true)
            IsAutoScrollEnabled = false;
    }

    #endregion

    #region Keyboard input

    /// <summary>
    /// Arrows move the selected cell (with Shift they extend the selection, with Ctrl they jump
    /// by bar, with both the extension jumps by bar or spans the column), Home and End go to the
    /// first and last column, Page Up and Page Down to the previous and next section.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled || _editor == null || !HasContent || _editor.Selection == null)
            return;

        var navigation = _editor.Navigation;
        bool shift = e.KeyModifiers.HasFlag(KeyModifiers.Shift);
        bool ctrl = e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta);

        System.Windows.Input.ICommand? command = null;
        object? parameter = shift ? ctrl : null;
        switch (e.Key)
        {
            case Key.Left:
                command = shift ? navigation.ShiftAndDragLeftCommand : ctrl ? navigation.SelectPreviousBarCommand : navigation.NavigateLeftCommand;
                break;
            case Key.Right:
                command = shift ? navigation.ShiftAndDragRightCommand : ctrl ? navigation.SelectNextBarCommand : navigation.NavigateRightCommand;
                break;
            case Key.Up:
                command = shift ? navigation.ShiftAndDragUpCommand : navigation.NavigateUpCommand;
                break;
            case Key.Down:
                command = shift ? navigation.ShiftAndDragDownCommand : navigation.NavigateDownCommand;
                break;
            case Key.Home:
                command = navigation.SelectFirstColumnCommand;
                break;
            case Key.End:
                command = navigation.SelectLastColumnCommand;
                break;
            case Key.PageUp:
                command = navigation.GoToPreviousSectionCommand;
                break;
            case Key.PageDown:
                command = navigation.GoToNextSectionCommand;
                break;
        }

        if (command == null)
            return;

        command.Execute(parameter);
        e.Handled = true;
    }

    /// <summary>
    /// Typed text goes to the edition, which writes notes from it.
    /// </summary>
    protected override void OnTextInput(TextInputEventArgs e)
    {
        base.OnTextInput(e);
        if (e.Handled || _editor == null || !HasContent || string.IsNullOrEmpty(e.Text))
            return;

        _editor.Edition.TextInputCommand.Execute(e.Text);
        e.Handled = true;
    }

    #endregion

    #region Playback cursor

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);

        _scrollViewer = this.FindAncestorOfType<ScrollViewer>();
        if (_scrollViewer != null)
            _scrollViewer.ScrollChanged += OnScrollChanged;

        _playbackAnimation = IoC.PlaybackAnimation;
        _playbackAnimation.AnimationStarting += OnAnimationStarting;
        _playbackAnimation.RequestAnimationUpdate += OnAnimationUpdate;
        _playbackAnimation.AnimationStopped += OnAnimationStopped;

        if (_editor != null)
        {
            // The editor keeps the scroll position while another editor is shown, and gets it
            // back when it comes back.
            var editor = _editor;
            editor.RequestScrollOffset = () => { if (_scrollViewer != null) editor.ScrollOffset_Y = _scrollViewer.Offset.Y; };
            Dispatcher.UIThread.Post(() =>
            {
                if (_scrollViewer != null && ReferenceEquals(editor, _editor))
                    _scrollViewer.Offset = new Vector(0, editor.ScrollOffset_Y);
            }, DispatcherPriority.Background);
        }
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);

        if (_scrollViewer != null)
            _scrollViewer.ScrollChanged -= OnScrollChanged;
        _scrollViewer = null;

        if (_playbackAnimation != null)
        {
            _playbackAnimation.AnimationStarting -= OnAnimationStarting;
            _playbackAnimation.RequestAnimationUpdate -= OnAnimationUpdate;
            _playbackAnimation.AnimationStopped -= OnAnimationStopped;
            _playbackAnimation = null;
        }
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        InvalidateLayers();
    }

    private void OnAnimationStarting()
    {
        // Only the editor that plays shows the cursor.
        if (_editor?.IsPlaying != true)
            return;
        IsAutoScrollEnabled = true;
        OnAnimationUpdate();
    }

    private void OnAnimationUpdate()
    {
        if (_editor?.IsPlaying != true || !HasContent || _playbackAnimation == null)
            return;

        var progression = _playbackAnimation.GetCurrentProgression();
        if (progression == null)
            return;

        MoveCursor(progression.BarIndex, progression.SubdivisionIndex, progression.PositionSeconds);
    }

    /// <summary>
    /// Puts the cursor in the subdivision, at the share of it that the position has reached, and
    /// brings its row into view while auto-scroll is on.
    /// </summary>
    public void MoveCursor(int barIndex, int subdivisionIndex, double positionSeconds)
    {
        if (subdivisionIndex < 0 || subdivisionIndex >= CurrentTrack.Subdivisions.Count)
            return;

        var subdivision = CurrentTrack.Subdivisions[subdivisionIndex];
        double t = subdivision.DurationSeconds > 0
            ? Math.Clamp((positionSeconds - subdivision.PositionSeconds) / subdivision.DurationSeconds, 0, 1)
            : 0;

        var cursorParams = Node.GetCursorParams(barIndex, subdivisionIndex, t);
        var column = cursorParams.CursorRect;
        if (column.Width <= 0 && column.Height <= 0)
            return;

        var x = column.X + t * column.Width;
        CursorRect = new Rect(x - RR.Metrics.CursorWidth / 2, column.Y, RR.Metrics.CursorWidth, column.Height);
        _cursorLayer.InvalidateVisual();

        if (!IsAutoScrollEnabled || _scrollViewer == null)
            return;

        var viewport = GetViewport();
        if (viewport.Contains(cursorParams.DesiredViewports.FirstOrDefault()))
            return;

        // The largest wanted view that fits the viewport.
        var desired = cursorParams.DesiredViewports.FirstOrDefault(r => r.Height <= viewport.Height, cursorParams.DesiredViewports.Last());
        ScrollTo(desired.Top);
    }

    private void OnAnimationStopped()
    {
        CursorRect = null;
        _cursorLayer.InvalidateVisual();
    }

    #endregion
}
