/*
 * Draws each column's annotation text just above the note area, backed by a white rectangle that
 * masks what lies beneath. Geometry is rebuilt from the row's columns. Rendering draws the base
 * node's content first and the texts over it.
 */
using Avalonia;
using Avalonia.Media;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class System_AnnotationNode : SystemChildNode
    {
        private List<TextDrawing> _texts;

        public System_AnnotationNode(SystemNode row) : base(row)
        { }

        protected override void RenderInternal(DrawingContext context)
        {
            base.RenderInternal(context);

            if (_texts != null)
                foreach (var t in _texts)
                    t.Draw(context);
        }
        protected override void CalculateGeometryInternal()
        {
            _texts?.Clear();

            for (int i = 0; i < _row.Columns.Count; i++)
            {
                var col = _row.Columns[i];
                if (string.IsNullOrEmpty(col.Annotation))
                    continue;

                var ann = new TextDrawing_FormattedText(col.Annotation, 14.5, RR.Brushes.Black);

                _texts ??= new List<TextDrawing>();
                _texts.Add(ann);

                var x = i * _row.ColumnWidth + RR.Metrics.GetAnnotationLeftMargin(col);
                // Subtracting the baseline puts the text's baseline 6 units above the notes' top.
                var y = _row.ContentTop() - 6 - ann.Text.Baseline;

                // Text may run up to 20 units past the row's right edge; beyond that it is
                // right-aligned to the edge instead.
                bool overflows = x + ann.Text.Width > _row.Bounds.Right + 20;
                ann.Topleft = overflows
                    ? new Point(_row.Bounds.Right - ann.Text.Width, y)
                    : new Point(x, y);

                // The mask is the text's ink box padded by 3 units left and right and 2 units
                // above and below.
                var coveringRect = new Rect(
                    ann.Left - 3,
                    ann.BlackBoxTop - 2,
                    ann.BlackBoxWidth + 6,
                    ann.BlackBoxHeight + 4);
                DrawingHelpers.AddGeometry(_geometry, Brushes.White, null, new RectangleGeometry(coveringRect));
            }
        }
    }
}
