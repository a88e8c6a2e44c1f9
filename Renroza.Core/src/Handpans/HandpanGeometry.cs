using System;
using System.Linq;

namespace Renroza.Core.Handpans
{
    public class Bounds
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public double CenterX => X + Width / 2;
        public double CenterY => Y + Height / 2;

        public Bounds(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public class TransformedBounds : Bounds
    {
        public double PreScaleDiameter;

        public TransformedBounds(double x, double y, double width, double height, double preScaleDiameter) : base(x, y, width, height)
        {
            this.PreScaleDiameter = preScaleDiameter;
        }

        public TransformedBounds(HandpanNote note, double preScaleDiameter) : base(note.X, note.Y, note.Width, note.Height)
        {
            this.PreScaleDiameter = preScaleDiameter;
        }

        public void ApplyTo(HandpanNote note)
        {
            note.X = this.X;
            note.Y = this.Y;
            note.Width = this.Width;
            note.Height = this.Height;
        }
    }

    /// <summary>
    /// Note that X, Y coordinates can be either relative to the top-left corner (0,0) of the panel (95% of the functions) or relative to center of the handpan (used to calculate the polar angle)
    /// Doc on C#'s math functions:   https://msdn.microsoft.com/en-us/library/a26bxhb8(v=vs.110).aspx
    /// </summary>
    public static class HandpanGeometry
    {
        /// <summary>
        /// Straight-line distance between two points; both points must be in the same coordinate
        /// system.
        /// </summary>
        public static double Distance(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        /// <summary>
        /// Get the polar angle in radiant from the origin of the coordinate system
        /// </summary>
        /// <param name="x">x coordinate of the point to get the polar angle of</param>
        /// <param name="y">y coordinate of the point to get the polar angle of</param>
        /// <returns>The polar angle; between 0 and 2π (radiant)</returns>
        public static double GetAngle(double x, double y)
        {
            // Polar angle is relative to the screen's right horizontal.
            return NormalizeAngle(Math.Atan2(y, x));
        }


        /// <summary>
        /// Brings any angle into [0, 2π) by whole turns, so a result of exactly 2π becomes 0. An
        /// angle that is infinite or NaN would never leave the loops.
        /// </summary>
        public static double NormalizeAngle(double angle)
        {
            double doubleAPI = 2 * Math.PI;
            while (angle < 0)
            {
                angle += doubleAPI;
            }
            while (angle >= doubleAPI)
            {
                angle -= doubleAPI;
            }
            return angle;
        }

        /// <summary>
        /// Wraps degrees into [0, 360] before converting. Unlike NormalizeAngle, 360 itself is
        /// kept, so 360 gives 2π and not 0.
        /// </summary>
        public static double DegreeToRadian(double angle)    // degreeAngle (0~360)
        {
            while (angle < 0)
            {
                angle += 360;
            }
            while (angle > 360)
            {
                angle -= 360;
            }
            return angle * Math.PI / 180;   // angle is zero towards east
        }


        /// <summary>
        /// The panel is a 350 x 350 square whose centre (175, 175) is also the handpan's centre.
        /// HandpanTopY + HandpanDiameter = 62 + 226 = 288 = HandpanBottomY.
        /// </summary>
        public const double PanelWidth = 350;
        public const double PanelHeight = 350;
        public const double HandpanDiameter = 226;
        public const double HandpanTopY = 62;     // distance between inner surface of the steel hull's top wall and panel's top
        public const double HandpanBottomY = 288;
        public const double PanelCenterX = 175;
        public const double PanelCenterY = 175;

        // Simulate pulling up handpan by the rim
        public const double MinHandpanHeight = 250;

        private const double _outerRimMargin = 10;

        // distance between inner surface of the steel hull's rim and panel's walls
        private const double _innerRimMargin = 5;

        public const double DefaultBottomNoteDiameter = 38;

        /// <summary>
        /// Places a bottom note outside the drawn shell: its centre is 123 plus half its diameter
        /// from the handpan centre. For the default 38 that gives 123 + 19 = 142.
        /// </summary>
        public static double BottomNoteCenterToHandpanCenter(double noteDiameter)
        {
            return 123 + noteDiameter / 2;
        }

        public static void ToPanelTopLeftCoordinates(ref double x, ref double y)
        {
            x = XToPanelTopLeftCoordinates(x);
            y = YToPanelTopLeftCoordinates(y);
        }

        public static void ToHandpanCenterCoordinates(ref double x, ref double y)
        {
            x = XToHandpanCenterCoordinates(x);
            y = YToHandpanCenterCoordinates(y);
        }

        /// <summary>
        /// Handpan-centre coordinates put the origin at the panel centre with y pointing up, which
        /// is why y is flipped here and in the inverse functions below.
        /// </summary>
        public static double XToHandpanCenterCoordinates(double x)
        {
            return x - PanelCenterX;
        }

        public static double YToHandpanCenterCoordinates(double y)
        {
            return PanelCenterY - y;
        }

        public static double XToPanelTopLeftCoordinates(double x)
        {
            return x + PanelCenterX;
        }

        /// <summary>
        /// Inverse of YToHandpanCenterCoordinates. With -(y - 175) = 175 - y, the same flip undoes
        /// itself.
        /// </summary>
        public static double YToPanelTopLeftCoordinates(double y)
        {
            return -(y - PanelCenterY);
        }

        /// <param name="coordinatesRelativeToPanelTopLeft">when calculating the angle of the bottom ding, 
        /// which is calculated separately from HandpanNotesGenerator.GetDings, we pass in the center's coordinates
        /// relative to panel's top-left instead of relative to the handpan's</param>
        public static double GetPolarAngle(double centerX, double centerY, bool coordinatesRelativeToPanelTopLeft)
        {
            if (coordinatesRelativeToPanelTopLeft)
            {
                ToHandpanCenterCoordinates(ref centerX, ref centerY);
            }
            return GetAngle(centerX, centerY);
        }


        /// <summary>
        /// Only bottom notes that have a note sample are resized; any other note is left as it is.
        /// Size scales with pitch and with vertical position, and the note stays on its orbit
        /// around the handpan.
        /// </summary>
        public static void BottomNote_SizeAccordingToMusicNote(this HandpanNote note)
        {
            NoteSample noteSample = note.GetNoteSample();
            if (noteSample == null)
                return;

            if (NotationStatics.ToNoteType(note.HandpanPart) != EHandpanNoteType.BottomNote)
                return;

            double preScaleDiameter = GetBottomNotePreScaleDiameter(noteSample);
            TransformedBounds bounds = new TransformedBounds(note, preScaleDiameter);
            SizeAccordingToYPosition(bounds);
            bounds.ApplyTo(note);
        }

        /// <summary>
        /// Lower pitches give bigger bottom notes: B2 and below get 46, above B4 get 34, and values
        /// in between are interpolated linearly. The midpoint between the two anchors gives 40.
        /// </summary>
        public static double GetBottomNotePreScaleDiameter(NoteSample noteSample)
        {
            if (noteSample == null)
            {
                return DefaultBottomNoteDiameter;
            }

            int numericValue = MusicStatics.GetNumericValue(noteSample);
            double diameter = 0;

            if (numericValue < _x1)
                diameter = _y1;
            else if (numericValue > _x2)
                diameter = _y2;
            else
            {
                // formula for slope y = mx + b
                float m = -12f / (_x2 - _x1);   // m = (_y2 - _y1)/(_x2 - _x1); which is negative in value
                double b = _y1 - _x1 * m;

                diameter = m * numericValue + b;
            }
            return diameter;
        }

        /// <summary>
        /// The interpolation anchors are computed once, when the type is first used.
        /// </summary>
        private static int _x1 = MusicStatics.GetNumericValue(new MusicNote(ENote.B, 2));
        private static int _x2 = MusicStatics.GetNumericValue(new MusicNote(ENote.B, 4));

        private const double _y1 = 46;
        private const double _y2 = 34;
        private const double _minYGradientScale = 1.0;
        private const double _maxYGradientScale = 1.15;
        /// <summary>
        /// Notes lower on the panel get larger to fake perspective. The scale runs from 1.0 at y =
        /// 0 to 1.15 at y = 350, so y = 175 gives 1.075. It uses the top-left Y from before the
        /// resize, and the angle is taken from the old centre so the note keeps its direction from
        /// the handpan centre.
        /// </summary>
        public static void SizeAccordingToYPosition(TransformedBounds bounds)     // Simulates a tilted steel cone Shell that is Viewed From The Top
        {
            double ratio = 1 + (_maxYGradientScale - _minYGradientScale) * bounds.Y / PanelHeight;

            double centerX = bounds.CenterX;         // these values are relative to the Panel's top-left corner
            double centerY = bounds.CenterY;

            ToHandpanCenterCoordinates(ref centerX, ref centerY);

            double polarAngle = GetAngle(centerX, centerY);

            bounds.Width = bounds.PreScaleDiameter * ratio;
            bounds.Height = bounds.PreScaleDiameter * ratio;

            UpdateBottomNotePolarCoordinates(bounds, polarAngle);
        }

        /// <summary>
        /// Sets the top-left corner so the note's centre sits on the polar angle at a distance that
        /// depends on its current Width. Width must therefore be set before this is called.
        /// </summary>
        public static void UpdateBottomNotePolarCoordinates(this Bounds note, double polarAngle)
        {
            double handpanCenterToCenterDistance = HandpanGeometry.BottomNoteCenterToHandpanCenter(note.Width);

            // the ball moves along the circumference of a circle that shares the same center with the handpan's,
            // so use sin/cos to convert polar coordinates into Cartesian
            double bottomBallCenterX = handpanCenterToCenterDistance * Math.Cos(polarAngle);

            double bundCenterY = handpanCenterToCenterDistance * Math.Sin(polarAngle);    // bottom note's center

            HandpanGeometry.ToPanelTopLeftCoordinates(ref bottomBallCenterX, ref bundCenterY);

            note.X = bottomBallCenterX - note.Width / 2;
            note.Y = bundCenterY - note.Height / 2;
        }
    }
}
