/*
 * Builds Avalonia drawings for a score view: scaled tempo marks made of a tilted ellipse note
 * head, a stem and text; rectangular note backgrounds coloured from application resources; and
 * text glyph runs placed by an anchor point. Initialize must run before any text is made, because
 * it fills the typeface table and selects one, setting the shared static typeface and
 * ascent/descent offsets that GlyphRun and SetPosition read to measure and place text. AddGeometry
 * and AddGlyphRun append children to a DrawingGroup, and AddTempoGlyph composes them in its own
 * group before scaling and moving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Renroza.Views
{
    /// <summary>
    /// Pairs a typeface with ascent and descent offsets in font design units, which SetPosition
    /// scales by font size and trims from a glyph run's height.
    /// </summary>
    public class CustomTypeface
    {
        public Typeface Typeface;
        public int AscentOffset;
        public int DescentOffset;
        public CustomTypeface(Typeface typeface, int ascentOffset, int descentOffset){
            this.Typeface = typeface;
            this.AscentOffset = ascentOffset;
            this.DescentOffset = descentOffset;
        }
    }

    /// <summary>
    /// A glyph run together with the rectangle SetPosition computed for it.
    /// </summary>
    public class SizedGlyphRun
    {
        public Rect Bounds;
        public GlyphRun Glyph;

        public SizedGlyphRun() { }
        public SizedGlyphRun(GlyphRun glyph, Rect bounds){
            this.Bounds = bounds;
            this.Glyph = glyph;
        }
    }

    public static class DrawingHelpers
    {
        /// <summary>
        /// Keyed by typeface name and filled only by Initialize, so SelectTypeface finds it null if
        /// called earlier.
        /// </summary>
        static Dictionary<string, CustomTypeface> customTypefaces;
        /// <summary>
        /// The selected typeface and its offsets, copied out of customTypefaces by SelectTypeface
        /// and read by every text call.
        /// </summary>
        private static Typeface _typeface;
        private static int _ascentOffset;
        private static int _descentOffset;

        /// <summary>
        /// Draws at unscaled local coordinates, then scales and moves the whole group through its
        /// transform. The returned rectangle is in the caller's space, but only its X comes from
        /// the position; its Y stays 0.
        /// </summary>
        public static Rect AddTempoGlyph(this DrawingGroup dg, IBrush brush, IPen pen, float tempoValue, double x, double y, Anchor anchor, float scale) {
            DrawingGroup g = new DrawingGroup();

            // Centring the head at (4, 16.5) puts it near the bottom of the stem, which runs from
            // y 0 to 18.
            Point location = new Point(4, 16.5);
            EllipseGeometry e = new EllipseGeometry(){ Center = location, RadiusX = 4, RadiusY = 3};
            
            RotateTransform eightRotator = new RotateTransform(-25, location.X, location.Y);
            e.Transform = eightRotator;

            double eWidth = e.Bounds.Width;
            // The stem stands at x equal to the head's width, on the head's right side.
            LineGeometry l = new LineGeometry(new Point(eWidth, 0), new Point(eWidth, 18));
            
            // Text of size 14 starts at the head's right edge, 5 units down; a tempo of 120 gives
            // " = 120".
            SizedGlyphRun gr = GlyphRun(" = " + tempoValue.ToString(), 14, new Point(e.Bounds.Right, 5), Anchor.TopLeft);

            g.AddGeometry(brush, pen, e);
            g.AddGeometry(brush, pen, l);
            g.AddGlyphRun(brush, gr.Glyph);

            dg.Children.Add(g);

            // With a head right edge of 8, text width 40 and scale 0.5, the width is 24.
            double width = (e.Bounds.Right + gr.Bounds.Width) * scale;
            double height = g.GetBounds().Height * scale;
            Rect tempoBounds = new Rect(0, 0, width, height);

            // For TopRight, x is the right edge, so the width is subtracted; any other anchor
            // treats x as the left edge.
            x = anchor == Anchor.TopRight ? x - tempoBounds.Width : x;
            tempoBounds = tempoBounds.WithX(x);

            // Scaling comes before translating, so x and y are not scaled: local point (10, 0)
            // with scale 0.5 and x 100 lands at 105.
            g.Transform = new TransformGroup
            {
                Children = new Transforms
                {
                    new ScaleTransform(scale, scale),
                    new TranslateTransform(x, y)
                }
            };

            return tempoBounds;
        }

        /// <summary>
        /// Inflate(0.5) grows each side by half a unit: a 10×20 cell at (0,0) becomes
        /// (-0.5,-0.5,11,21), so neighbouring backgrounds overlap by one unit. The brush can still
        /// be null if the resource is absent or not a brush.
        /// </summary>
        public static GeometryDrawing? GetNoteBackground(Rect cellBounds, TablatureNote note){
            // A note without a fill colour gets no background drawing.
            if(note.Background == Renroza.Core.RenrozaColor.None)
                return null;
            IBrush? noteBrush = DrawingHelpers.GetNoteBackgroundBrush(note.Background);

            cellBounds = cellBounds.Inflate(0.5);
            return new GeometryDrawing()
            {
                Brush = noteBrush,
                Geometry = new RectangleGeometry(cellBounds)
            };
        }

        /// <summary>
        /// Black uses the built-in brush, and the Dark colours use the note foreground resources.
        /// Returns null for None, for values not listed, or when the found resource is not an
        /// IBrush.
        /// </summary>
        private static IBrush? GetNoteBackgroundBrush(Renroza.Core.RenrozaColor background){
            switch(background){
                case Renroza.Core.RenrozaColor.None:
                    return null;
                case Renroza.Core.RenrozaColor.Blue:
                    return Application.Current.FindResource("NoteBackgroundBlue") as IBrush;
                case Renroza.Core.RenrozaColor.Orange:
                    return Application.Current.FindResource("NoteBackgroundOrange") as IBrush;
                case Renroza.Core.RenrozaColor.Red:
                    return Application.Current.FindResource("NoteBackgroundRed") as IBrush;
                case Renroza.Core.RenrozaColor.Grey:
                    return Application.Current.FindResource("NoteBackgroundGrey") as IBrush;
                case Renroza.Core.RenrozaColor.Green:
                    return Application.Current.FindResource("NoteBackgroundGreen") as IBrush;
                case Renroza.Core.RenrozaColor.Black:
                    return Brushes.Black;
                case Renroza.Core.RenrozaColor.LightBlue:
                    return Application.Current.FindResource("NoteBackgroundLightBlue") as IBrush;
                case Renroza.Core.RenrozaColor.LightOrange:
                    return Application.Current.FindResource("NoteBackgroundLightOrange") as IBrush;
                case Renroza.Core.RenrozaColor.LightRed:
                    return Application.Current.FindResource("NoteBackgroundLightRed") as IBrush;
                case Renroza.Core.RenrozaColor.LightGrey:
                    return Application.Current.FindResource("NoteBackgroundLightGrey") as IBrush;
                case Renroza.Core.RenrozaColor.LightGreen:
                    return Application.Current.FindResource("NoteBackgroundLightGreen") as IBrush;
                case Renroza.Core.RenrozaColor.DarkBlue:
                    return Application.Current.FindResource("NoteForegroundBlue") as IBrush;
                case Renroza.Core.RenrozaColor.DarkRed:
                    return Application.Current.FindResource("NoteForegroundRed") as IBrush;
                case Renroza.Core.RenrozaColor.DarkGreen:
                    return Application.Current.FindResource("NoteForegroundGreen") as IBrush;
                case Renroza.Core.RenrozaColor.DarkGrey:
                    return Application.Current.FindResource("NoteForegroundGrey") as IBrush;
            }
            return null;
        }

        /// <summary>
        /// Evaluated on each access, so it always reflects the latest SelectTypeface.
        /// </summary>
        private static IGlyphTypeface _glyphTypeface => _typeface.GlyphTypeface;

        public static void Initialize()
        {
            // The font files are not shipped with the sources: the family falls back to the default font.
            var font = new FontFamily("avares://Notepan/Assets/Fonts#Nunito, $Default");
            var name = new Typeface(font);

            // Offsets are in design units and are scaled per font size in SetPosition.
            customTypefaces = new Dictionary<string, CustomTypeface> {
                { "Default", new CustomTypeface(Typeface.Default, 630, 000)},
                { "Nunito", new CustomTypeface(name, 280, 150)}
            };
            SelectTypeface("Nunito");
        }

        private static void SelectTypeface(string name){
            // An unknown name falls back to the "Default" entry.
            CustomTypeface customTypeface = customTypefaces.ContainsKey(name) ? customTypefaces[name] : customTypefaces["Default"];
            _ascentOffset = customTypeface.AscentOffset;
            _descentOffset = customTypeface.DescentOffset;
            _typeface = customTypeface.Typeface;
        }

        //Add a geometry to given DrawingGroup with the given brush
        public static void AddGeometry(this DrawingGroup dg, IBrush brush, IPen pen, Geometry geometry){
            // Appended last, so it draws above the group's earlier children.
            dg.Children.Add(new GeometryDrawing()
            {
                Brush = brush,
                Pen = pen,
                Geometry = geometry
            });
            return;
        }

        public static void AddGlyphRun(this DrawingGroup dg, IBrush foreground, GlyphRun glyphRun){
            dg.Children.Add(new GlyphRunDrawing(){
                Foreground = foreground,
                GlyphRun = glyphRun
            });
        }

        /// <summary>
        /// Positioning is delegated to SetPosition, which also moves the run's baseline origin.
        /// </summary>
        public static SizedGlyphRun GlyphRun(string text, double fontsize, Point location, Anchor anchor = Anchor.TopLeft, bool ignoreDescent = false){
            // One glyph index per UTF-16 char, so the index count matches the text length.
            ushort[] glyphIndices = text.Select(ch => _glyphTypeface.GetGlyph(ch)).ToArray();

            var glyphRun = new GlyphRun(_glyphTypeface, fontsize, text.AsMemory(), glyphIndices);

            var bounds = SetPosition(glyphRun, location, anchor, ignoreDescent);
            return new SizedGlyphRun(glyphRun, bounds);
        }

        public static Rect SetPosition(this GlyphRun glyphRun, Point position, Anchor anchor = Anchor.TopLeft, bool ignoreDescent = false){
            // Converts design units to pixels: font size 14 with an em height of 1000 gives 0.014.
            double scale = glyphRun.FontRenderingEmSize / _typeface.GlyphTypeface.Metrics.DesignEmHeight;
            double w = glyphRun.Metrics.Width;
            // Trims the scaled offsets from the run's height; for example, 19.1 − 0.014 × (280 +
            // 150) ≈ 13.08.
            double h = glyphRun.Metrics.Height - scale * (_ascentOffset + _descentOffset);
            if(ignoreDescent){
                // The height then runs only from the trimmed top down to the baseline, leaving out
                // the descent.
                h = glyphRun.BaselineOrigin.Y - (scale * _ascentOffset);
            }
            double x = 0;
            double y = 0;
            // The anchor names which point of the box lands on position; an anchor not listed
            // leaves x and y at 0.
            switch (anchor)
            {
                case Anchor.TopLeft: x = position.X; y = position.Y; break;
                case Anchor.Top: x = position.X - w / 2; y = position.Y; break;
                case Anchor.TopRight: x = position.X - w; y = position.Y; break;
                case Anchor.Right: x = position.X - w; y = position.Y - h / 2; break;
                case Anchor.BottomRight: x = position.X - w; y = position.Y - h; break;
                case Anchor.Bottom: x = position.X - w / 2; y = position.Y - h; break;
                case Anchor.BottomLeft: x = position.X; y = position.Y - h; break;
                case Anchor.Left: x = position.X; y = position.Y - h / 2; break;
                case Anchor.Center: x = position.X - w / 2; y = position.Y - h / 2; break;
            }
            var bounds = new Rect(x, y, w, h);
            // Shifts the baseline so that the trimmed top meets the bounds' top. It reads the
            // run's current baseline, so it expects an unpositioned run; a second call would start
            // from the already moved baseline.
            glyphRun.BaselineOrigin = bounds.TopLeft + new Point(0, glyphRun.BaselineOrigin.Y - scale * _ascentOffset);
            return bounds;
        }
    }
}
