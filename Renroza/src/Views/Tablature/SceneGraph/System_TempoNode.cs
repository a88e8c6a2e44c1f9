/*
 * Draws tempo marks above a row and the "rall." or "accel." lines that join the marks of a tempo
 * transition. A single pass over the columns places each tempo glyph. It also tracks in
 * _tempoTransitionLineStart where an open transition line begins, and a closing mark draws the
 * line back from that start. A transition still open at the row's end is drawn to the right edge.
 * One already running at the row's start begins at the left edge.
 */
using Avalonia;
using Avalonia.Media;
using System.Linq;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class System_TempoNode : SystemChildNode
    {
        /// <summary>
        /// X where the current transition line starts, or -1 when no transition is open.
        /// </summary>
        private double _tempoTransitionLineStart;

        public System_TempoNode(SystemNode row) : base(row)
        { }

        protected override void CalculateGeometryInternal()
        {
            double y = _row.TempoTop();
            _tempoTransitionLineStart = _row.Columns[0].TempoAnnotation_Type == TempoDrawing.Transition ? 0 : -1d;
            for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
            {
                var col = Columns[colIndex];

                // Columns of type Transition draw nothing in the loop; they matter only at the
                // row's ends.
                if (col.HasTempoAnnotation() && col.TempoAnnotation_Type != TempoDrawing.Transition)
                {
                    float scale = 1f;
                    var anchor = Anchor.TopLeft;
                    var x = (colIndex) * ColumnWidth;

                    // A pivot is drawn at 0.85 scale, right-aligned 10 units before its column's
                    // right edge. A tablature-ending mark sits on the column's right edge and
                    // switches to right-aligned within 15 units of the row's width.
                    if (col.TempoAnnotation_Type == TempoDrawing.TransitionPivot)
                    {
                        scale = 0.85f;
                        anchor = Anchor.TopRight;
                        x += (ColumnWidth - 10);
                    }
                    else if (col.TempoAnnotation_Type == TempoDrawing.TransitionEnd_TablatureEnd)
                    {
                        x += ColumnWidth;

                        if (x > Bounds.Width - 15)
                        {
                            anchor = Anchor.TopRight;
                        }
                    }

                    var rect = DrawingHelpers.AddTempoGlyph(_geometry,
                        Brushes.Black, RR.Pens.Black, col.TempoAnnotation_Value, x, y, anchor, scale);

                    switch (col.TempoAnnotation_Type)
                    {
                        case TempoDrawing.TransitionBegin:
                            // The line begins 6 units past the opening glyph's right side.
                            _tempoTransitionLineStart = x + rect.Width + 6;
                            break;
                        case TempoDrawing.Transition:
                            break;
                        case TempoDrawing.TransitionPivot:
                        case TempoDrawing.TransitionEnd:
                        case TempoDrawing.TransitionEnd_TablatureEnd:
                            if (_tempoTransitionLineStart != -1d)
                            {
                                // The line ends at the glyph's left side, less the line margin;
                                // for a right-anchored glyph that side is x minus the glyph's
                                // width.
                                var endX = anchor == Anchor.TopRight ? x - rect.Width : x;

                                var rallendo = col.IsRallentendo();

                                DrawTempoTransitionLine(endX - RR.Metrics.Tempo_TransitionLineMargin, y, rallendo);
                            }
                            // Any closing mark, whether a line was drawn or not, leaves no
                            // transition open.
                            _tempoTransitionLineStart = -1d;
                            break;
                    }
                }
            }

            if (Columns.Last().TempoAnnotation_Type == TempoDrawing.Transition && _tempoTransitionLineStart != -1d)
            {
                var rallendo = Columns.Last().IsRallentendo();

                DrawTempoTransitionLine(Columns.Count * ColumnWidth, y, rallendo);
            }
        }

        private void DrawTempoTransitionLine(double x_End, double y, bool rallentendo)
        {
            // The label sits at the line's start, and the line runs from the label's right side
            // plus the margin to x_End. Both are offset by Tempo_TransitionLine_Y from the tempo
            // top.
            var textPosition = new Point(_tempoTransitionLineStart, y + RR.Metrics.Tempo_TransitionLine_Y);
            var rG = DrawingHelpers.GlyphRun(rallentendo ? "rall." : "accel.", RR.FontSizes.Tempo_Rall, textPosition, Anchor.Left, false);
            DrawingHelpers.AddGlyphRun(_geometry, Brushes.Black, rG.Glyph);

            var lineGeometry = new LineGeometry()
            {
                StartPoint = textPosition.WithX(rG.Bounds.Right + RR.Metrics.Tempo_TransitionLineMargin),
                EndPoint = new Point(x_End, y + RR.Metrics.Tempo_TransitionLine_Y)
            };
            DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.StaffLines, lineGeometry);
        }
    }
}
