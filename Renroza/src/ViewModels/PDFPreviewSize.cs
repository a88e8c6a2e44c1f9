using SkiaSharp;

namespace Renroza.ViewModels;

/// <summary>
/// Size of the PDF preview: the pages stacked one under the other with a 24-pixel gap, as
/// PDFRenderer.RenderPreview draws them.
/// </summary>
public class PDFPreviewSize
{
    public const float PageGap = 24;

    public SKSize PageSize;
    public int PagesCount;

    public PDFPreviewSize(SKSize pageSize, int pagesCount)
    {
        PageSize = pageSize;
        PagesCount = pagesCount;
    }

    public float Width => PageSize.Width;
    public float Height => PagesCount * (PageSize.Height + PageGap) - PageGap;
}
