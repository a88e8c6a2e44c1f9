/*
 * Holds the options for rendering a PDF score as public fields a caller sets before drawing. Fixed
 * layout values are read-only properties. Both page-size methods return A4 portrait, swapping
 * width and height when IsLandscape is set.
 */
using SkiaSharp;

namespace Renroza.PDF
{
    public class PDFSettings
    {
        public bool IsBlackAndWhite;
        public bool IsLandscape;
        public bool ShowNoteNames;
        public bool ShowOctaveAsSubscript;
        public bool IsSingleTrack;

        public float Scale;
        public float FontScale;
        public float MinColumnWidth;

        public bool DrawSubdivisionLines;
        public bool PreviewPresentationPage;

        /// <summary>
        /// These layout values are getter-only, so callers cannot change them.
        /// </summary>
        public float PageHorizontalMargin => 40;
        public float PageVerticalMargin => 40;
        public float FooterHeight => 25;

        public bool Footer_ShowArtist = true;
        public bool Footer_ShowTrackName = true;

        public float DefaultSystemSpacing => 40;
        public float MinSystemSpacing => 20;

        public SKSize GetPageSizePixels()
        {
            if (!IsLandscape)
                return new SKSize(794, 1123); // A4
            else
                return new SKSize(1123, 794); // A4
        }
        /// <summary>
        /// Same A4 page in PDF points, where one point is 1/72 inch.
        /// </summary>
        public SKSize GetPageSizePoints()
        {
            if (!IsLandscape)
                return new SKSize(595, 842); // A4
            else
                return new SKSize(842, 595); // A4
        }
    }
}
