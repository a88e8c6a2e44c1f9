/*
 * Base for tablature scene nodes. It declares the rendering, hit-testing, selection, cursor and
 * redraw operations a layout must provide, and runs the measure step that chooses between a full
 * relayout and a bounds-only update. Two dirty flags, both true at construction, record what must
 * be redone: InvalidateLayout and InvalidateBounds set them, ShouldInvalidateMeasure reports them,
 * and Measure clears both. CursorParams carries a cursor rectangle and a list of candidate
 * viewports.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.ViewModels;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph;

public abstract class TablatureNode : SceneGraphNode
{
    protected readonly TablatureRenderer _control;

    public abstract void RenderStaff(DrawingContext context, Rect viewport);
    public abstract void RenderStaffBackground(DrawingContext context, Rect viewport);
    public abstract void RenderNotes(DrawingContext context, Rect viewport);

    private bool _layoutDirty = true;
    private bool _boundsDirty = true;

    protected abstract void UpdateBounds(Size availableSize);
    protected abstract void UpdateLayout(Size availableSize);

    public abstract Vector3 HitTest(Point pt, bool clipToContent);

    public abstract int FirstVisibleBarIndex(Rect viewport);
    public abstract Rect BringIntoView(int barIndex, int subdivisionIndex, int noteIndex);
    public abstract Rect BringIntoView(Selection selection, Rect viewport);

    public abstract SelectionRects GetSelectionRectangles(Selection selection);
    public abstract SelectionRects GetSelectionRectangles(Vector3 originHit, Point dragCurrent);
    public abstract (Vector3 dragStart, Vector3 dragEnd) GetDragSelection(Vector3 originHit, Point dragEnd);

    public abstract CursorParams GetCursorParams(int barIndex, int subdivisionIndex, double t);

    public abstract void InvalidateAllNotesGeometries();
    public abstract void InvalidateBarGeometry(BarSpan span);
    public abstract void UpdateAnnotation(Vector3 coordinates);
    public abstract void UpdateSection(Vector1 coordinates);
    public abstract void UpdateTempo();
    public abstract void UpdateNote(RedrawNoteArgs coordinates);
    public abstract void UpdateNoteBackground(RedrawNoteArgs coordinates);

    /// <summary>
    /// Read through the control on every access, so they reflect its current track and tablature
    /// rather than values captured at construction.
    /// </summary>
    protected TrackViewModel _currentTrack => _control.CurrentTrack;
    protected TablatureViewModel _tablature => _control.Tablature;

    protected TablatureNode(TablatureRenderer control) { _control = control; }

    /// <summary>
    /// A dirty layout takes precedence and the bounds-only update is then skipped, so an
    /// UpdateLayout implementation must set Bounds itself, as the flexible layout does through
    /// ArrangePass. Both flags are cleared either way, and the returned size comes from the
    /// resulting Bounds.
    /// </summary>
    public Size Measure(Size availableSize)
    {
        if (_layoutDirty)
            UpdateLayout(availableSize);
        else if (_boundsDirty)
            UpdateBounds(availableSize);

        _layoutDirty = false;
        _boundsDirty = false;

        return new Size(Bounds.Width, Bounds.Height);
    }

    public void InvalidateLayout()
    {
        _layoutDirty = true;
    }

    public void InvalidateBounds()
    { 
        _boundsDirty = true;
    }

    public bool ShouldInvalidateMeasure() => _boundsDirty || _layoutDirty;
}
public struct CursorParams
{
    public Rect CursorRect; 
    public List<Rect> DesiredViewports;
    public bool IsLastSubdivision;

    /// <summary>
    /// new CursorParams() runs this constructor, so DesiredViewports starts as an empty list rather
    /// than null; default(CursorParams) does not run it.
    /// </summary>
    public CursorParams(){
        IsLastSubdivision = false;
        CursorRect = new Rect(0, 0, 0, 0);
        DesiredViewports = new List<Rect>();
    }

    public CursorParams(Rect cursor)
    {
        IsLastSubdivision = false;
        CursorRect = cursor;
        DesiredViewports = new List<Rect>();
    }
}
