namespace Renroza.PDF;

public partial class TrackLayout
{
    /// <summary>
    /// Marks what new settings make stale: the rows follow the page width, the scale and the
    /// smallest column width; the pages follow the rows and the presentation page. The other
    /// settings only change the drawing.
    /// </summary>
    private void InvalidateLayout(PDFSettings previous, PDFSettings settings)
    {
        if (previous.IsLandscape != settings.IsLandscape ||
            previous.Scale != settings.Scale ||
            previous.MinColumnWidth != settings.MinColumnWidth)
        {
            _systemLayoutDirty = true;
            _pageLayoutDirty = true;
        }
        else if (previous.PreviewPresentationPage != settings.PreviewPresentationPage)
        {
            _pageLayoutDirty = true;
        }
    }
}
