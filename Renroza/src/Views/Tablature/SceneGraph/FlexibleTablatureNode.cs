/*
 * Arranges the bars of the current track into a vertical stack of systems, each a line of
 * tablature that wraps to the available width. Drawing, hit testing, selection and cursor queries
 * go to the system that holds the relevant bar or y position. UpdateLayout fills the Systems list
 * bar by bar, and ArrangePass then stacks the systems top to bottom. Every lookup below therefore
 * relies on Systems being ordered both by bar range and by vertical position. The Update and
 * Invalidate methods only flag system parts as dirty or flag bounds for the base class's next
 * Measure, except UpdateAnnotation, which recalculates at once.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.ViewModels;

namespace Renroza.Views.Tablature.SceneGraph;

public class FlexibleTablatureNode : TablatureNode
{
    /// <summary>
    /// Kept in top-to-bottom order, which is also bar order. After the first layout it holds at
    /// least one system, which ArrangePass and the Last() fallbacks depend on.
    /// </summary>
    public List<SystemNode> Systems = new();

    public FlexibleTablatureNode(TablatureRenderer control) : base(control) { }

    #region Render methods

    public override void RenderStaff(DrawingContext context, Rect viewport)
    {
        foreach (var system in Systems)
            system.Render(context, viewport);
    }
    public override void RenderStaffBackground(DrawingContext context, Rect viewport) 
    {
        foreach (var system in Systems)
            system.RenderBackground(context, viewport);
    }

    public override void RenderNotes(DrawingContext context, Rect viewport)
    {
        foreach (var system in Systems)
            system.RenderNotes(context, viewport);
    }

    protected override void CalculateGeometryInternal()
    {
        // Nothing to do here
    }

    /// <summary>
    /// Only flags the notes part of every system; no geometry is rebuilt here.
    /// </summary>
    public override void InvalidateAllNotesGeometries() 
    { 
        foreach (var system in Systems)
            system.Notes.GeometryDirty = true;
    }

    public override void InvalidateBarGeometry(BarSpan span)
    {
        var from = FindSystemIndexForBar(span.FromBarIndex);
        var to = FindSystemIndexForBar(span.ToBarIndex);

        // The clamps keep the loop inside the list whatever the lookups return; if from ends up
        // greater than to, no system is marked.
        from = Math.Max(0, from);
        to = Math.Min(to, Systems.Count - 1);

        // Mark all systems between from and to for redraw
        for (int i = from; i <= to; i++)
            Systems[i].GeometryDirty = true;
    }

    /// <summary>
    /// A section change can alter a system's height, so the system's size is flagged along with its
    /// section geometry. Bounds are also invalidated, which makes the next Measure rerun
    /// ArrangePass without a full relayout.
    /// </summary>
    public override void UpdateSection(Vector1 coordinates)
    {
        var system = FindSystemForBar(coordinates.BarIndex);
        if (system == null)
            return;

        system.Sections.GeometryDirty = true;
        system.SizeDirty = true;
        InvalidateBounds();
    }

    /// <summary>
    /// Unlike the per-bar updates, the tempo change is applied to every system, each flagged for
    /// new tempo geometry and size, followed by a single bounds invalidation.
    /// </summary>
    public override void UpdateTempo()
    {
        foreach (var system in Systems)
        {
            system.Tempo.GeometryDirty = true;
            system.SizeDirty = true;
        }
        InvalidateBounds();
    }

    /// <summary>
    /// Unlike the other updates, the annotation geometry is recomputed immediately instead of being
    /// flagged; a bar held by no system is ignored.
    /// </summary>
    public override void UpdateAnnotation(Vector3 coordinates)
    {
        var system = FindSystemForBar(coordinates.BarIndex);
        system?.Annotations.CalculateGeometry();
    }

    /// <summary>
    /// Only the one note is redrawn, in the system holding its bar; a bar held by no system is
    /// ignored.
    /// </summary>
    public override void UpdateNote(RedrawNoteArgs args)
    {
        var system = FindSystemForBar(args.BarIndex);
        if (system == null)
            return;

        system.Notes.UpdateSingleNote(args);
    }

    public override void UpdateNoteBackground(RedrawNoteArgs args)
    {
        var system = FindSystemForBar(args.BarIndex);
        if (system == null)
            return;

        system.NoteBackgrounds.UpdateSingleNote(args);
    }
    #endregion

    #region Layout and bounds
    /// <summary>
    /// Greedy line filling: each bar is appended to the current system while system.Count plus its
    /// subdivisions stays within columnsPerLine, and a line also ends at an explicit line break
    /// from the tempo track. Example: width 700 at zoom 1 gives 20 columns, so bars of 8
    /// subdivisions fill 8, then 16, and the third (24 &gt; 20) starts a new system.
    /// </summary>
    protected override void UpdateLayout(Size availableSize)
    {
        // Width of one subdivision column in unzoomed units. Dividing by the zoom level ties the
        // column count to the unzoomed width, so width 700 at zoom 2 gives 350 / 34 = 10 columns.
        int cellWidth = 34;
        var availableWidth = availableSize.Width / _control.ZoomLevel;

        // Truncates toward zero. A width under 34 gives 0 columns, and then every bar lands on its
        // own system, because an empty system always accepts a bar.
        int columnsPerLine = (int)(availableWidth / cellWidth);
        int currentSystemIndex = 0;
        // System 0 is always obtained, so at least one system exists even for a track with no
        // bars.
        var system = GetOrCreateSystem(currentSystemIndex);

        for (int i = 0; i < _currentTrack.Bars.Count; i++)
        {
            var bar = _currentTrack.Bars[i];

            // If the bar would overflow the current line, finalize the current line and create a new one
            bool systemIsEmpty = system.Count == 0;
            bool explicitLineBreak = _tablature.TempoTrack.IsLineBreak(i);
            bool barFits = system.Count + bar.SubdivisionsCount() <= columnsPerLine;

            // An empty system never breaks. A bar wider than the line is still placed, and a line
            // break on the first bar does not leave an empty system before it.
            if ((explicitLineBreak || !barFits) && !systemIsEmpty)
            {
                // The second argument is false here and true only in the call after the loop; the
                // column count and width are the same for every line.
                system.FinalizeLayout(explicitLineBreak, false, columnsPerLine, availableWidth);

                currentSystemIndex++;
                system = GetOrCreateSystem(currentSystemIndex);
                // Records on the new system whether it was opened by an explicit break rather than
                // by overflow.
                system.StartsWithLineBreak = explicitLineBreak;
            }

            system.AddBar(bar);
        }

        // Final: finalize the last line and arrange
        system.FinalizeLayout(false, true, columnsPerLine, availableWidth);

        // Systems past the last one used are left over from a previous, longer layout; they are
        // removed from the end so the remaining indices stay valid.
        for (int i = Systems.Count - 1; i > currentSystemIndex; i--)
            Systems.RemoveAt(i);

        // Positions are assigned only after every system has its bars, since each system's y
        // depends on the systems above it.
        ArrangePass(availableWidth);
    }

    /// <summary>
    /// Reuses the SystemNode already at this index, clearing its Columns so bars can be added
    /// again, and creates and appends one only when the list is too short. UpdateLayout requests
    /// indices in order 0, 1, 2, so index never exceeds Systems.Count.
    /// </summary>
    private SystemNode GetOrCreateSystem(int index)
    {
        SystemNode system;
        if (index < Systems.Count)
        {
            system = Systems[index];
            system.Columns.Clear();
        }
        else
        {
            system = new SystemNode(_control.Tablature);
            Systems.Add(system);
        }
        return system;
    }

    /// <summary>
    /// Restacks the existing systems at the new width without redistributing bars, so lines are not
    /// rewrapped unless the layout is also invalidated.
    /// </summary>
    protected override void UpdateBounds(Size availableSize)
    {
        var availableWidth = availableSize.Width / _control.ZoomLevel;
        ArrangePass(availableWidth);
    }

    /// <summary>
    /// Systems are stacked with no gap: each top is the previous system's bottom, and the node's
    /// height is the bottom of the last system.
    /// </summary>
    private void ArrangePass(double width)
    {
        double y = 0;
        foreach (var system in Systems)
        {
            system.SetBounds(width, y);
            y = system.Bounds.Bottom;
        }

        var height = Systems.Last().Bounds.Bottom;
        Bounds = new Rect(0, 0, width, height);
    }
    #endregion

    #region Hit testing and querying

    /// <summary>
    /// Points below every system resolve to the last system, through the fallback in
    /// FindSystemAtPosition.
    /// </summary>
    public override Vector3 HitTest(Point point, bool clipToContent)
    {
        var system = FindSystemAtPosition(point.Y);
        return system?.HitTest(point, clipToContent);
    }

    /// <summary>
    /// Picks the first system whose top is at or below the viewport top, so a system partly
    /// scrolled off the top is skipped; when none qualifies, the last system is used.
    /// </summary>
    public override int FirstVisibleBarIndex(Rect viewport)
    {
        var testY = viewport.Y;
        var firstSystem = Systems.FirstOrDefault(s => s.Bounds.Top >= testY) ?? Systems.Last();
        return firstSystem.FirstBarIndex;
    }

    public override Rect BringIntoView(int barIndex, int subdivisionIndex, int noteIndex)
    {
        var system = FindSystemForBar(barIndex);
        return system?.Bounds ?? new Rect(0, 0, 0, 0);
    }

    public override CursorParams GetCursorParams(int barIndex, int subdivisionIndex, double t)
    {
        var systemIndex = FindSystemIndexForBar(barIndex);
        if (systemIndex < 0)
            return new CursorParams();

        var system = Systems[systemIndex];
        // The cursor spans rows 0 to 3 of the subdivision's column, extended 20 upward for the
        // chevron and 10 below. Example: a column rect with top 100 and height 60 gives a cursor
        // from y 80 with height 90.
        var srcRect = system.GetRect_Global(subdivisionIndex, subdivisionIndex, 0, 3);

        double chevronSize = 20;
        double chevronMargin = 10;

        var y = srcRect.Top - chevronSize;
        var height = srcRect.Height + chevronSize + chevronMargin;
        var cursor = srcRect.WithY(y).WithHeight(height);

        var cursorParams = new CursorParams(cursor);
        
        // Desired viewports
        const double paddingBottom = 10;
        const double paddingSmall = 30;

        // The candidates are ordered as follows: the system raised by 10, the plain system bounds,
        // the bounds less 30 at the bottom, and the staff area alone.
        var viewport0 = system.Bounds.WithY(system.Bounds.Y - paddingBottom);

        var viewport1 = system.Bounds;
        var viewport2 = viewport1.WithHeight(viewport1.Height - paddingSmall);
        var viewport3 = system.GetRect_Staff();

        // Make the rects and add them to desired viewports attribute
        cursorParams.DesiredViewports = new List<Rect> { viewport0, viewport1, viewport2, viewport3 };

        return cursorParams;
    }

    public override Rect BringIntoView(Selection selection, Rect viewport)
    {
        // A default viewport carries no height to fit against, so a default rect is returned.
        if (viewport == default)
            return default;

        var selectedSystemIndex = FindSystemIndexForBar(selection.SelectedBarIndex);
        if (selectedSystemIndex < 0)
            return default;

        var selectedSystem = Systems[selectedSystemIndex];

        var cellRect = selectedSystem.Bounds.WithY(selectedSystem.Bounds.Y - 10);
        // When the viewport is no taller than the system, the code tries the full system, then the
        // system less 30 at the bottom, then the staff area, and centres the chosen rect in a
        // viewport-high rect. Example: system height 200 and viewport 180: 200 is too tall, 170
        // fits, and y = top + 85 - 90, which is 5 above the system top.
        if (viewport.Height <= cellRect.Height)
        {
            // From smallest to largest rect
            var rect = selectedSystem.Bounds;
            if (viewport.Height < rect.Height)
            {
                rect = rect.WithHeight(rect.Height - 30);
                if (viewport.Height < rect.Height)
                    rect = selectedSystem.GetRect_Staff();
            }

            var y = rect.Center.Y - viewport.Height / 2;
            return new Rect(0, y, rect.Width, viewport.Height);
        }

        // From here the viewport is taller than the system, so a single cell, or a range inside
        // one system, needs only that system plus 10 of margin above.
        if (selection.IsSingleCell)
            return cellRect;

        // Determine which lines of the bar selection the selection is on
        var fromSystemIndex = selection.FromBarIndex == selection.SelectedBarIndex ? selectedSystemIndex : FindSystemIndexForBar(selection.FromBarIndex);
        var toSystemIndex = selection.ToBarIndex == selection.SelectedBarIndex ? selectedSystemIndex : FindSystemIndexForBar(selection.ToBarIndex);

        if (fromSystemIndex == toSystemIndex)
            return cellRect;

        Point from;
        Point to;

        // The span runs from the top of the first system to the bottom of the last. If the span is
        // taller than the viewport, the end away from the selected system is cut, so the selected
        // system stays in view.
        if (fromSystemIndex == selectedSystemIndex)
        {
            from = selectedSystem.Bounds.TopLeft;
            to = Systems[toSystemIndex].Bounds.BottomRight;
        }
        else
        {
            from = Systems[fromSystemIndex].Bounds.TopLeft;
            to = selectedSystem.Bounds.BottomRight;

        }

        if (to.Y - from.Y > viewport.Height)
        {
            if (fromSystemIndex == selectedSystemIndex)
                to = to.WithY(from.Y + viewport.Height);
            else
                from = from.WithY(to.Y - viewport.Height);
        }

        return new Rect(from, to);
    }

    /// <summary>
    /// The selected cell always gets its box. A range adds rectangles limited to note rows
    /// FromNoteIndex to ToNoteIndex: a single one inside one system, or, across systems, a
    /// from-column-to-right part, a left-to-to-column part, and full-width parts for each system
    /// between, added in that order.
    /// </summary>
    public override SelectionRects GetSelectionRectangles(Selection selection)
    {
        var selectedSystemIndex = FindSystemIndexForBar(selection.SelectedBarIndex);
        if (selectedSystemIndex < 0)
            return new SelectionRects();

        var selectedSystem = Systems[selectedSystemIndex];
        var selectionRects = new SelectionRects();

        // Add the box indicating selectedCell
        selectionRects.SelectedCell = selectedSystem.GetCellRectFromGlobalIndex(
            selection.SelectedSubdivisionIndex,
            selection.SelectedNoteIndex);

        if (selection.IsSingleCell)
            return selectionRects;

        // Find the indexes of systems in which from and to are
        var fromSystemIndex = selection.FromBarIndex == selection.SelectedBarIndex ? selectedSystemIndex : FindSystemIndexForBar(selection.FromBarIndex);
        var toSystemIndex = selection.ToBarIndex == selection.SelectedBarIndex ? selectedSystemIndex : FindSystemIndexForBar(selection.ToBarIndex);

        var fromSystem = Systems[fromSystemIndex];
        var toSystem = Systems[toSystemIndex];

        if (ReferenceEquals(fromSystem, toSystem))
        {
            // Create a single rect in the system
            var rect = fromSystem.GetRect_Global(
                selection.FromSubdivisionIndex,
                selection.ToSubdivisionIndex,
                selection.FromNoteIndex,
                selection.ToNoteIndex);

            selectionRects.SelectionRectangles.Add(rect);
        }
        else
        {
            // Create the rect for the from system
            var fromRect = fromSystem.SelectLines_ColumnToRight(
                selection.FromNoteIndex,
                selection.ToNoteIndex,
                selection.FromSubdivisionIndex);

            // Create the rect for the to system
            var toRect = toSystem.SelectLines_LeftToColumn(
                selection.FromNoteIndex,
                selection.ToNoteIndex,
                selection.ToSubdivisionIndex);

            selectionRects.SelectionRectangles.Add(fromRect);
            selectionRects.SelectionRectangles.Add(toRect);

            // Create rects for intermediate systems
            for (int i = fromSystemIndex + 1; i < toSystemIndex; i++)
            {
                var intermediateSystem = Systems[i];
                var rect = intermediateSystem.SelectLines_LeftToRight(
                    selection.FromNoteIndex,
                    selection.ToNoteIndex);

                selectionRects.SelectionRectangles.Add(rect);
            }
        }

        return selectionRects;
    }

    /// <summary>
    /// Function that handles drag selection when the user is dragging the cursor around.
    /// </summary>
    /// <param name="originHit">The position where the drag originated.</param>
    /// <param name="dragCurrent">The current drag position, relative to the Tablature, unzoomed</param>
    /// <returns>The selection rectangles</returns>
    public override SelectionRects GetSelectionRectangles(Vector3 originHit, Point dragCurrent)
    {
        var selectionRects = new SelectionRects();

        // Find indices of systems in which originHit and dragCurrent are
        var fromIndex = FindSystemIndexForBar(originHit.BarIndex);
        // When dragging, we might be between systems.
        var toIndex = GetDraggedOverSystemIndex(dragCurrent, fromIndex);

        // The origin and the pointer are in the same system, so one rect runs between the hit and
        // the point.
        if (toIndex == fromIndex)
        {
            // Create a rect for the single system
            var rect = Systems[fromIndex].GetRect_HitToPoint(originHit, dragCurrent);
            selectionRects.SelectionRectangles.Add(rect);
        }
        else if (toIndex > fromIndex)
        {
            // Create the rect for the from system
            var fromRect = Systems[fromIndex].GetRect_HitToRight(originHit);
            selectionRects.SelectionRectangles.Add(fromRect);

            // Create rects for intermediate systems
            for (int i = fromIndex + 1; i < toIndex; i++)
            {
                var rect = Systems[i].GetRect_Staff();
                selectionRects.SelectionRectangles.Add(rect);
            }

            // Create the rect for the to system
            var toRect = Systems[toIndex].GetRect_LeftToPoint(dragCurrent);
            selectionRects.SelectionRectangles.Add(toRect);
        }
        else
        {
            // Create the rect for the from system
            var fromRect = Systems[toIndex].GetRect_PointToRight(dragCurrent);
            selectionRects.SelectionRectangles.Add(fromRect);

            // Create rects for intermediate systems
            for (int i = toIndex + 1; i < fromIndex; i++)
            {
                var rect = Systems[i].GetRect_Staff();
                selectionRects.SelectionRectangles.Add(rect);
            }

            // Create the rect for the to system
            var toRect = Systems[fromIndex].GetRect_LeftToHit(originHit);
            selectionRects.SelectionRectangles.Add(toRect);
        }

        return selectionRects;
    }

    /// <summary>
    /// Across systems, the note indices are forced to cover rows 0 to 3, so a drag over several
    /// lines selects whole columns. Dragging down starts at row 0 and ends at row 3; dragging up
    /// starts at 3 and ends at 0. Within one system the hit rows are kept.
    /// </summary>
    public override (Vector3 dragStart, Vector3 dragEnd) GetDragSelection(Vector3 originHit, Point dragEnd)
    {
        var originIndex = FindSystemIndexForBar(originHit.BarIndex);
        var pointerSystemIndex = GetDraggedOverSystemIndex(dragEnd, originIndex);

        var dragEndHit = Systems[pointerSystemIndex].HitTest(dragEnd, clipToContent: false);
        if (pointerSystemIndex > originIndex)
        {
            originHit.NoteIndex = 0;
            dragEndHit.NoteIndex = 3;
        }
        else if (pointerSystemIndex < originIndex)
        {
            originHit.NoteIndex = 3;
            dragEndHit.NoteIndex = 0;
        }

        return (originHit, dragEndHit);
    }

    /// <summary>
    /// Binary search over bar ranges: the first predicate steers toward earlier systems and the
    /// second toward later ones, and a system where neither holds contains the bar. It relies on
    /// the ascending, consecutive bar ranges UpdateLayout builds; callers treat a negative result
    /// as not found.
    /// </summary>
    private int FindSystemIndexForBar(int barIndex)
    {
        return Helpers.BinarySearchIndex(Systems, system => barIndex < system.FirstBarIndex, system => barIndex > system.LastBarIndex);
    }

    /// <summary>
    /// Same search as FindSystemIndexForBar but yields the system, and callers treat null as not
    /// found.
    /// </summary>
    private SystemNode? FindSystemForBar(int barIndex)
    {
        return Helpers.BinarySearch(Systems, system => barIndex < system.FirstBarIndex, system => barIndex > system.LastBarIndex);
    }

    /// <summary>
    /// Linear scan for the first system whose bottom is at or below y; a y past all content maps to
    /// the last system.
    /// </summary>
    private SystemNode? FindSystemAtPosition(double y)
    {
        return Systems.FirstOrDefault(s => y <= s.Bounds.Bottom) ?? Systems.Last();
    }

    /// <summary>
    /// Finds the system index being the closest to the passed position, with tolerance for being moved up or down
    /// in order to select lack of any system
    /// </summary>
    /// <param name="currentDragPosition">The current drag position</param>
    /// <param name="dragOriginSystemIndex">The index of the system where the drag originated</param>
    /// <returns>The system index being the closest to the passed position</returns>
    private int GetDraggedOverSystemIndex(Point currentDragPosition, int dragOriginSystemIndex)
    {
        var dragCurrentY = currentDragPosition.Y;
        if (dragCurrentY <= 0) // We are above the first system
            return 0;

        // We are after the last system
        if (dragCurrentY >= Bounds.Height)
            return Systems.Count - 1;

        // Find the system index that is closest to the y, that is below the y
        var toIndex = GetSystemIndex(dragCurrentY);
        // GetSystemIndex returns -1 above the first top and Count below the last one; both are
        // pulled back into range here.
        toIndex = Math.Clamp(toIndex, 0, Systems.Count - 1);

        var system = Systems[toIndex];
        // A system farther from the origin is entered only once the pointer reaches its content.
        // While the pointer is above ContentTop when dragging down, or below ContentBottom when
        // dragging up, the index steps back toward the origin. Example: origin 0 with the pointer
        // in system 1 above its content gives 0.
        if (toIndex > dragOriginSystemIndex)
        {
            if (dragCurrentY <= system.ContentTop())
                toIndex--;
        }
        else if (toIndex < dragOriginSystemIndex)
        {
            if (dragCurrentY >= system.ContentBottom())
                toIndex++;
        }

        return Math.Clamp(toIndex, 0, Systems.Count - 1);
    }

    /// <summary>
    /// Returns the index before the first system whose top lies below y. Example: tops 0, 150, 300
    /// and y 200 stop at index 2 and return 1; y 400 finds no such top and returns Count, 3.
    /// </summary>
    private int GetSystemIndex(double y)
    {
        for (int i = 0; i < Systems.Count; i++)
            if (Systems[i].Bounds.Top > y)
                return i - 1;
        return Systems.Count;
    }

    #endregion
}
