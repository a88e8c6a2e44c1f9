/*
 * Draws section and subsection labels along the top of the row's header, for each column that
 * carries a section. A section name is boxed with an outline added to the node's geometry, and the
 * subsection text follows it on the same line. Both texts are drawn after the base content.
 */
using Avalonia;
using Avalonia.Media;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class System_SectionNode : SystemChildNode
    {
        private List<TextDrawing> _texts;

        public System_SectionNode(SystemNode row) : base(row)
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
                var args = _row.Columns[i];
                if (!args.HasSection())
                    continue;

                // Label strings are read from the tempo track's bar at this column's bar index.
                var bar = args.Tablature.TempoTrack.Bars[args.BarIndex];

                // The inner padding is 6 units and the label band is 29 units tall; the texts are
                // centred vertically in that band.
                var border = 1.5 * 4;
                var height = 29d;
                var sectionWidth = 0d;

                if (!string.IsNullOrEmpty(bar.Section))
                {
                    var sec = new TextDrawing_FormattedText(bar.Section, 18d, RR.Brushes.Black);

                    var x = i * _row.ColumnWidth + border;
                    var y = _row.SectionTop + (height - sec.Text.Height) / 2;
                    sec.Topleft = new Point(x, y);

                    var sectionRect = new Rect(
                        i * _row.ColumnWidth, _row.SectionTop,
                        sec.Text.Width + 2 * border, height);
                    // The subsection starts after the box plus 1.4 times the padding. Example:
                    // text 40 wide gives a 52-wide box and puts the subsection at column x + 60.4.
                    // With no section name, the subsection starts at the column's left edge.
                    sectionWidth = sectionRect.Width + border * 1.4;
                    DrawingHelpers.AddGeometry(_geometry, null, RR.Pens.Black, new RectangleGeometry(sectionRect));

                    _texts ??= new List<TextDrawing>();
                    _texts.Add(sec);
                }

                if (!string.IsNullOrEmpty(bar.Subsection))
                {
                    var sub = new TextDrawing_FormattedText(bar.Subsection, 18d, RR.Brushes.Black);

                    var x = i * _row.ColumnWidth + sectionWidth;
                    var y = _row.SectionTop + (height - sub.Text.Height) / 2;
                    sub.Topleft = new Point(x, y);

                    _texts ??= new List<TextDrawing>();
                    _texts.Add(sub);
                }
            }
        }
    }
}
