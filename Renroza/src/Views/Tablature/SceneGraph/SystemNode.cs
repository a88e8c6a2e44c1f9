/*
 * Lays out and draws one system row of the tablature, a run of split subdivisions shown as
 * equal-width columns of four note cells below a header. During layout, AddBar is called for each
 * bar, then FinalizeLayout fixes the column width, then SetBounds places the row. Either of the
 * last two raises GeometryDirty when its inputs change, and the next render pass rebuilds the six
 * child nodes. Rendering is split into three passes so the caller can layer the backgrounds, the
 * staff and labels, and the notes separately. The remaining methods convert between points, global
 * subdivision indices and local column rectangles for hit testing and selection.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renroza.Views.Tablature.SceneGraph
{

    public class SystemNode : SceneGraphNode
    {
        public RowNoteBackgroundsNode NoteBackgrounds;
        public System_StaffNode Staff;
        public System_NotesNode Notes;
        public System_TempoNode Tempo;
        public System_AnnotationNode Annotations;
        public System_SectionNode Sections;

        public TablatureViewModel Tablature;

        public double ColumnWidth;
        public bool EndsWithLineBreak;
        public bool StartsWithLineBreak;
        public bool IsLastRow;

        public int FirstBarIndex;
        public int LastBarIndex;
        /// <summary>
        /// The boundary bars, column count and width from the previous FinalizeLayout call,
        /// compared on the next call to decide whether geometry must be rebuilt.
        /// </summary>
        private Bar _firstBar;
        private Bar _lastBar;
        private int _columnsCount;

        public int Count => Columns.Count;

        /// <summary>
        /// Notes' top point
        /// </summary>
        public double ContentTop()
            => Bounds.Top + _headerHeight;

        public double TempoTop() =>
            ContentTop() - 50f;

        /// <summary>
        /// Section labels sit at the top of the header.
        /// </summary>
        public double SectionTop => Bounds.Top;


        /// <summary>
        /// Inside content's local top'n'height
        /// </summary>
        private double GetCellTop(int cellIndex)
            => ContentTop() + Math.Clamp(cellIndex, 0, 3) * RR.Metrics.CellHeight;

        /// <summary>
        /// Because GetCellTop clamps the cell index to 0..3, an out-of-range index such as 5 yields
        /// the last cell's bounds instead of a point below the staff.
        /// </summary>
        private double GetCellBottom(int cellIndex)
            => GetCellTop(cellIndex) + RR.Metrics.CellHeight;

        public double ContentBottom()
            => ContentTop() + RR.Metrics.ContentHeight;


        /// <summary>
        /// Recomputed by SetBounds only while SizeDirty is set; FinalizeLayout raises that flag
        /// when the row's columns or width change.
        /// </summary>
        public Size Size = new Size(0, 0);
        public bool SizeDirty = true;

        private double _headerHeight = 50d;
        public List<SplitSubdivision> Columns = new List<SplitSubdivision>();

        public SystemNode(TablatureViewModel tablature)
        {
            Tablature = tablature;

            NoteBackgrounds = new RowNoteBackgroundsNode(this);
            Staff = new System_StaffNode(this);
            Notes = new System_NotesNode(this);
            Tempo = new System_TempoNode(this);
            Annotations = new System_AnnotationNode(this);
            Sections = new System_SectionNode(this);
        }

        public override void Render(DrawingContext context, Rect viewport)
        {
            // Rows outside the viewport are skipped before geometry is rebuilt, so an off-screen
            // row keeps GeometryDirty until it becomes visible.
            if (!Bounds.Intersects(viewport)) return;

            if (GeometryDirty)
                CalculateGeometry();

            // Backgrounds are rendered in the parent Sheet node.
            Staff.Render(context, viewport);
            Tempo.Render(context, viewport);
            Annotations.Render(context, viewport);
            Sections.Render(context, viewport);
        }
        public void RenderBackground(DrawingContext context, Rect viewport)
        {
            if (!Bounds.Intersects(viewport)) return;

            if (GeometryDirty)
                CalculateGeometry();

            NoteBackgrounds.Render(context, viewport);
        }

        public void RenderNotes(DrawingContext context, Rect viewport)
        {
            if (!Bounds.Intersects(viewport)) return;

            if (GeometryDirty)
                CalculateGeometry();

            Notes.Render(context, viewport);
        }

        public override void CalculateGeometry()
        {
            // An empty row returns before GeometryDirty is cleared, so it stays dirty and is
            // retried on every render.
            if (Columns.Count == 0)
                return;

            GeometryDirty = false;


            NoteBackgrounds.CalculateGeometry();
            Staff.CalculateGeometry();
            Notes.CalculateGeometry();
            Tempo.CalculateGeometry();
            Annotations.CalculateGeometry();
            Sections.CalculateGeometry();
        }

        protected override void CalculateGeometryInternal()
        { }

        /// <summary>
        /// Appends after the existing columns, so bars must be added left to right for the
        /// Index-ordered searches below to hold.
        /// </summary>
        public void AddBar(Bar bar)
        {
            Columns.AddRange(bar.SplitSubdivisions());
        }

        /// <param name="isLineBreak">Last bar had a line break</param>
        /// <param name="isLastRow">This is the last row in the document</param>
        public void FinalizeLayout(bool isLineBreak, bool isLastRow, int maxColumns, double width)
        {
            // These flags are set before GetColumnWidth, which reads them to decide whether to pad
            // the row. Columns must be non-empty here, since First() and Last() are called on it.
            IsLastRow = isLastRow;
            EndsWithLineBreak = isLineBreak;

            var start = Columns.First().Bar;
            var end = Columns.Last().Bar;
            var newColumnWidth = GetColumnWidth(maxColumns, width);

            // Geometry and size are invalidated only when the width, column count or boundary bars
            // differ from the last call; bars are compared by reference.
            if (newColumnWidth != ColumnWidth
                || _columnsCount != Count
                || !ReferenceEquals(start, _firstBar)
                || !ReferenceEquals(end, _lastBar))
            {
                GeometryDirty = true;
                SizeDirty = true;
            }

            _firstBar = start;
            _lastBar = end;
            _columnsCount = Count;
            ColumnWidth = newColumnWidth;

            FirstBarIndex = _firstBar.BarIndex;
            LastBarIndex = _lastBar.BarIndex;
        }

        private double GetColumnWidth(int maxColumns, double width)
        {
            if (Count == 0)
                return 0;

            var columns = this.Count;
            // Padding is added in steps of the last bar's subdivision count. Example: 6 columns, a
            // last bar of 4 and maxColumns 16 on the last row go 6, 10, 14 and stop because 18
            // exceeds 16, so each column is width / 14 wide.
            var extraColumns = Columns.Last().Bar.SubdivisionsCount();

            while ((IsLastRow || EndsWithLineBreak) && columns + extraColumns <= maxColumns)
            {
                // Pad a system that is not filled up (last row or ended by a line break)
                // with extra bars, so its columns keep the width of full systems.
                columns += extraColumns;
            }

            return width / columns;
        }

        /// <summary>
        /// Has to be called after FinalizeLayout, because some values are expected to be set (Bounds.Width)
        /// </summary>
        public void SetBounds(double width, double top)
        {
            // Header height and Size are recomputed only after FinalizeLayout flagged a change;
            // otherwise the cached Size is reused and only the top position moves.
            if (SizeDirty)
            {
                SetHeaderHeight();

                Size = new Size(width, _headerHeight + RR.Metrics.ContentHeight + RR.Metrics.FooterHeight);
            }
            SizeDirty = false;

            var startMargin = StartsWithLineBreak ? RR.Metrics.LineBreakHeight : 0;

            var newBounds = new Rect(0, top + startMargin, Size.Width, Size.Height);

            // Moving the row shifts every child's absolute coordinates, so any change of bounds
            // forces a geometry rebuild.
            if (newBounds != Bounds)
                GeometryDirty = true;

            Bounds = newBounds;
        }

        private void SetHeaderHeight()
        {
            _headerHeight = 50d;

            // Only columns carrying a section are checked for tempo marks. Such a tempo mark adds
            // 35 units to the header, giving 85; a section alone adds 5, giving 55.
            var hasSection = false;
            var hasTempo = false;
            foreach (var column in Columns)
            {
                if (column.HasSection())
                {
                    hasSection = true;
                    if (column.HasTempoAnnotation())
                    {
                        hasTempo = true;
                    }
                }
            }

            if (hasTempo)
            {
                _headerHeight += 35d;
            }
            else if (hasSection)
            {
                _headerHeight += 5d;
            }
        }

        public Vector3 HitTest(Point point, bool clipToContent)
        {
            // Example with ColumnWidth 20: X 45 gives column 2. The separate X < 0 test is needed
            // because the int cast truncates toward zero, so X -5 would also give column 0.
            var localHeight = point.Y - ContentTop();

            var colIndex = (int)(point.X / ColumnWidth);
            var isOutOfBounds = point.X < 0 || localHeight < 0 || localHeight > RR.Metrics.ContentHeight || colIndex < 0 || colIndex >= Count;

            // When clipping, a point outside the note area gives null. Otherwise the point is
            // snapped to the nearest column and cell, so drags past the edges still resolve.
            if (clipToContent && isOutOfBounds)
                return null;

            localHeight = Math.Clamp(localHeight, 0, RR.Metrics.ContentHeight);

            var noteIndex = Math.Clamp((int)(localHeight / RR.Metrics.CellHeight), 0, 3);

            colIndex = Math.Clamp(colIndex, 0, Count - 1);
            var col = Columns[colIndex];

            return new Vector3()
            {
                BarIndex = col.BarIndex,
                SubdivisionIndex = col.Index,
                NoteIndex = noteIndex
            };
        }

        #region Rectangle

        /// <summary>
        /// Binary search on the global subdivision Index, which assumes Columns is in ascending
        /// Index order.
        /// </summary>
        public SplitSubdivision GetSubdivision(int globalSubdivisionIndex)
            => Helpers.BinarySearch(Columns,
                c => globalSubdivisionIndex < c.Index,
                c => globalSubdivisionIndex > c.Index);




        // Selection stuff

        public Rect SelectLines_LeftToRight(int fromLine, int toLine)
            => GetRect_Local(0, Columns.Count - 1, fromLine, toLine);
        public Rect SelectLines_LeftToColumn(int fromLine, int toLine, int toSubdivisionIndex)
        {
            int toColumnIndex = Helpers.BinarySearchIndex(Columns,
                c => toSubdivisionIndex < c.Index,
                c => toSubdivisionIndex > c.Index);

            return GetRect_Local(0, toColumnIndex, fromLine, toLine);
        }
        public Rect SelectLines_ColumnToRight(int fromLine, int toLine, int fromSubdivisionIndex)
        {
            int fromColumnIndex = Helpers.BinarySearchIndex(Columns,
                c => fromSubdivisionIndex < c.Index,
                c => fromSubdivisionIndex > c.Index);

            return GetRect_Local(fromColumnIndex, Columns.Count - 1, fromLine, toLine);
        }

        public Rect GetCellRectFromGlobalIndex(int globalSubdivisionIndex, int cellIndex)
        {
            int columnIndexWithinRow = Helpers.BinarySearchIndex(Columns,
                c => globalSubdivisionIndex < c.Index,
                c => globalSubdivisionIndex > c.Index);

            // A negative search result is treated as not found and yields an empty rectangle at
            // the origin.
            if (columnIndexWithinRow < 0)
                return new Rect(0, 0, 0, 0);

            return GetCellRectFromLocalIndex(columnIndexWithinRow, cellIndex);
        }
        /// <summary>
        /// X is the local column times ColumnWidth; Y comes from GetCellTop, so the cell index is
        /// clamped to 0..3.
        /// </summary>
        public Rect GetCellRectFromLocalIndex(int columnIndexWithinRow, int cellIndex)
            => new Rect(new Point(columnIndexWithinRow * ColumnWidth, GetCellTop(cellIndex)), new Size(ColumnWidth, RR.Metrics.CellHeight));



        public Rect GetRect_HitToPoint(Vector3 hit, Point pt)
        {
            // One corner comes from the earlier hit and the other from the current point.
            // Vector2.SubdivisionIndex holds a local column index here. Min and max give the same
            // rectangle whichever way the drag runs.
            var pos1 = PointToLocalPosition(pt);
            var pos2 = new Vector2(GetLocalColumnIndex(hit.SubdivisionIndex), hit.NoteIndex);

            var colIndex_min = Math.Min(pos1.SubdivisionIndex, pos2.SubdivisionIndex);
            var colIndex_max = Math.Max(pos1.SubdivisionIndex, pos2.SubdivisionIndex);
            var noteIndex_min = Math.Min(pos1.NoteIndex, pos2.NoteIndex);
            var noteIndex_max = Math.Max(pos1.NoteIndex, pos2.NoteIndex);

            return GetRect_Local(colIndex_min, colIndex_max, noteIndex_min, noteIndex_max);
        }

        public Rect GetRect_LeftToPoint(Point pt)
            => GetRect_LeftToColumn(GetLocalColumnIndex(pt.X));
        public Rect GetRect_LeftToHit(Vector3 hit)
            => GetRect_LeftToColumn(GetLocalColumnIndex(hit.SubdivisionIndex));
        private Rect GetRect_LeftToColumn(int localColumnIndex)
            => GetRect_Local(0, localColumnIndex, 0, 3);

        public Rect GetRect_PointToRight(Point pt)
            => GetRect_ColumnToRight(GetLocalColumnIndex(pt.X));
        public Rect GetRect_HitToRight(Vector3 hit)
            => GetRect_ColumnToRight(GetLocalColumnIndex(hit.SubdivisionIndex));
        private Rect GetRect_ColumnToRight(int localColumnIndex)
            => GetRect_Local(localColumnIndex, Count - 1, 0, 3);

        public Rect GetRect_Staff()
        {
            var min = new Point(0, ContentTop());
            var max = new Point(Columns.Count * ColumnWidth, ContentBottom());

            return new Rect(min, max);
        }
        /// <summary>
        /// X runs from the left edge of the first column to the right edge of the last, clamped to
        /// the column area; e.g. columns 1 to 2 with ColumnWidth 20 give X 20 to 60.
        /// </summary>
        private Rect GetRect_Local(int fromColumnIndex, int toColumnIndex, int fromCellIndex, int toCellIndex)
        {
            var maxWidth = Columns.Count * ColumnWidth;
            var minX = Math.Clamp(fromColumnIndex * ColumnWidth, 0, maxWidth);
            var maxX = Math.Clamp((toColumnIndex + 1) * ColumnWidth, 0, maxWidth);

            var minY = GetCellTop(fromCellIndex);
            var maxY = GetCellBottom(toCellIndex);

            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }


        public Rect GetRect_Global(int fromSubdivisionIndex, int toSubdivisionIndex, int fromCellIndex, int toCellIndex)
        {
            var c1 = GetLocalColumnIndex(fromSubdivisionIndex);
            var c2 = GetLocalColumnIndex(toSubdivisionIndex);

            return GetRect_Local(c1, c2, fromCellIndex, toCellIndex);
        }

        /// <summary>
        /// Indices before the row map to column 0. Any index not found, including ones after the
        /// row, maps to the last column, so a selection spanning rows is clipped to this row.
        /// </summary>
        private int GetLocalColumnIndex(int globalSubdivisionIndex)
        {
            if (globalSubdivisionIndex < Columns.First().Index)
                return 0;

            for (int i = 0; i < Count; i++)
            {
                if (Columns[i].Index == globalSubdivisionIndex)
                    return i;
            }

            return Count - 1;
        }

        /// <summary>
        /// Points left of the row map to the first column and points at or past Bounds.Width map to
        /// the last; in between, X is divided by ColumnWidth.
        /// </summary>
        private int GetLocalColumnIndex(double x)
        {
            if (x <= 0)
                return 0;
            if (x >= Bounds.Width)
                return Count - 1;

            return (int)(x / ColumnWidth);
        }

        /// <summary>
        /// If outside bounds (above/bellow), the ends columns will be returned
        /// </summary>
        private Vector2 PointToLocalPosition(Point point)
        {
            // The cell is the offset below ContentTop divided by a fixed 24-unit step (48 / 2),
            // capped at 3; points above the content fall to cell 0.
            var column = GetLocalColumnIndex(point.X);

            var cell = 0;

            var relativePos = point.Y - ContentTop();

            if (relativePos > 0)
            {
                cell = Math.Min(3, (int)(relativePos / (48f / 2f)));
            }

            return new Vector2(column, cell);
        }

        #endregion
    }

}
