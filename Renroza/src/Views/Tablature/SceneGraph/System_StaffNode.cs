/*
 * Draws a row's staff: a horizontal line through the middle of the note area, a vertical line at
 * each column's left edge, a closing bar line at the right end, and bar numbers above each bar's
 * first column. The length and pen of each vertical line show whether it marks a bar, a beat or a
 * subdivision. The local functions read the captured x, which the loop advances by ColumnWidth
 * after each column, so each line lands on its column's left edge.
 */
using Avalonia;
using Avalonia.Media;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class System_StaffNode : SystemChildNode
    {
        private List<TextDrawing> _texts = new List<TextDrawing>();

        public System_StaffNode(SystemNode row) : base(row)
        { }

        /// <summary>
        /// Overrides Render instead of RenderInternal, drawing the base output first and then the
        /// bar-number texts on top.
        /// </summary>
        public override void Render(DrawingContext context, Rect viewport)
        {
            base.Render(context, viewport);
            foreach (var text in _texts)
                text.Draw(context);
        }

        protected override void CalculateGeometryInternal()
        {
            _texts.Clear();

            var x = 0d;
            var contentTop = _row.ContentTop();

            var lineY = contentTop + RR.Metrics.ContentHeight / 2;
            var line = new LineGeometry(new Point(0, lineY), new Point(_row.Count * _row.ColumnWidth, lineY));
            DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.StaffLines, line);

            foreach (var column in _row.Columns)
            {
                FillColumnBars(column);

                x += _row.ColumnWidth;
            }

            FillFinalColumnBar();


            void FillColumnBars(SplitSubdivision col)
            {
                Geometry geometry;
                // A bar's first subdivision gets a full-height bar separator and its bar number,
                // anchored at its bottom 6 units above the notes.
                if (col.IsBarFirstSubdivision)
                {
                    geometry = LineGeometry_InnerColumnBars(0, 4);
                    DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.BarSeparator, geometry);

                    var pos = new Point(x, contentTop - 6);
                    var barNumber = TextDrawing.New(col.BarNumberString,
                        13d,
                        RR.Brushes.BarNumber, pos, Anchor.Bottom);

                    _texts.Add(barNumber);
                }
                else if (col.IsBeatFirstSubdivision)
                {
                    geometry = LineGeometry_InnerColumnBars(0, 4);
                    DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.StaffLines, geometry);
                }
                else
                {
                    // Other columns get a short tick centred on the staff's middle: cells 1.5 to
                    // 2.5 for the second column of a split, cells 1 to 3 otherwise.
                    if (col.IsSecondSplitColumn)
                    {
                        geometry = LineGeometry_InnerColumnBars(1.5, 2.5);
                        DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.StaffLines, geometry);
                    }
                    else
                    {
                        geometry = LineGeometry_InnerColumnBars(1, 3);
                        DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.StaffLines, geometry);
                    }
                }
            }

            void FillFinalColumnBar()
            {
                // Runs after the loop, when x equals Count × ColumnWidth, so the row is closed at
                // its right edge.
                var geometry = LineGeometry_InnerColumnBars(0, 4);
                DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.BarSeparator, geometry);
            }

            LineGeometry LineGeometry_InnerColumnBars(double fromCellIndex, double toCellIndex)
            {
                var pt1 = new Point(x, contentTop + fromCellIndex * RR.Metrics.CellHeight);
                var pt2 = new Point(x, contentTop + toCellIndex * RR.Metrics.CellHeight);

                return new LineGeometry(pt1, pt2);
            }
        }
    }
}
