/*
 * Turns a track into rows (systems) and pages for the PDF preview. UpdateLayout runs a system
 * pass, then a page pass, each guarded by a dirty flag; on the first call both run. The system
 * pass fills SystemLayout rows with bar subdivisions up to a column budget and finalizes each
 * row's header height, column width and logical height. The page pass stacks those rows onto
 * pages, justifying spacing when a page overflows, and PageLayout.FinalizeLayout assigns each row
 * its VisualBounds. Page rectangles are then laid end to end on one vertical strip.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Renroza.Core;

namespace Renroza.PDF;

public class NoteLayout
{
    public string Main;
    public string Subscript;
    public string Effect;
    public bool IsGraceNote;
    public bool IsGhostNote;
    public bool IsFingerRoll;
    public bool IsDesiredNote;
    public bool IsRightHand;
    public float MainWidth;
    public float TotalWidth;

    public NoteLayout(TablatureNote note, bool showNoteNames)
    {
    }
}

/// <summary>
/// One output page: the systems placed on it, its rectangle on the preview strip, and its printed
/// number, which is 0 for the presentation page.
/// </summary>
public class PageLayout
{
    public List<SystemLayout> Systems = [];
    public SKRect Bounds;
    public int PageNumber;
    public bool IsPresentationPage;

    /// <summary>
    /// Stacks systems downward from verticalMargin, each spanning the full content width at its
    /// scaled height. Spacing follows every system except the presentation header. Example: margin
    /// 40, header 130, then a row of 100 gives tops at 40 and 170.
    /// </summary>
    public void FinalizeLayout(float spacing, float verticalMargin, float horizontalMargin, float contentWidth, float scale)
    {
        float y = verticalMargin;
        foreach (var system in Systems)
        {
            system.VisualBounds = new SKRect(horizontalMargin, y, horizontalMargin + contentWidth, y + system.VisualHeight(scale));
            
            y = system.IsPresentationHeader ? system.VisualBounds.Bottom : system.VisualBounds.Bottom + spacing;
        }
    }
}

/// <summary>
/// One row of tablature: equal-width subdivision columns under a header band, above a staff of four
/// 24-unit cells. Positions derive from VisualBounds, which PageLayout.FinalizeLayout sets.
/// </summary>
public class SystemLayout
{
    public List<SplitSubdivision> Columns = [];
    public bool IsPresentationHeader { get; private set; }
    public bool StartsWithLineBreak;
    public bool EndsWithLineBreak;
    public bool IsLastRow;
    
    public int Count => Columns.Count;
    public float ContentWidth => Count * ColumnWidth;
    public float ContentLeft => VisualBounds.Left;
    public float ContentRight => VisualBounds.Left + ContentWidth;
    
    public float ColumnWidth;
    public float HeaderHeight;
    public float LogicalHeight;
    public SKRect VisualBounds;
    
    public float SectionTop => _headerTop;
    public float StaffTop => VisualBounds.Top + HeaderHeight;
    /// <summary>
    /// With the base header of 50 this equals VisualBounds.Top; a 35 header offset moves it 35
    /// lower.
    /// </summary>
    public float TempoTop => StaffTop - 50f;

    private bool _hasTempo;
    private bool _hasSection;
    private bool _hasSectionAndTempoOverlap;

    private float _headerTop => VisualBounds.Top;

    /// <summary>
    /// The presentation header's 130 stays unscaled; any other row is scaled, e.g. logical 146 at
    /// scale 0.5 gives 73.
    /// </summary>
    public float VisualHeight(float scale)
    {
        return IsPresentationHeader ? LogicalHeight : LogicalHeight * scale;
    }

    public static SystemLayout GetPresentationSystem()
    {
        return new SystemLayout
        {
            IsPresentationHeader = true,
            LogicalHeight = 130f
        };
    }

    public void AddBar(Bar bar)
    {
        Columns.AddRange(bar.SplitSubdivisions());
    }

    /// <summary>
    /// SetHeaderHeight must run before LogicalHeight, which adds a fixed 96 staff band, e.g. header
    /// 85 gives 181. Both flags are set before GetColumnWidth because it reads them.
    /// </summary>
    public void FinalizeLayout(bool isLineBreak, bool isLastRow, int maxColumns, float width)
    {
        SetHeaderHeight();
        IsLastRow = isLastRow;
        EndsWithLineBreak = isLineBreak;
        ColumnWidth = GetColumnWidth(maxColumns, width);
        LogicalHeight = HeaderHeight + 96f;
    }

    /// <summary>
    /// cellIndex is clamped to 0–3, so an out-of-range index lands on the first or last staff line
    /// rather than outside the staff.
    /// </summary>
    public SKRect GetCellRect(int columnIndex, int cellIndex)
    {
        float left = VisualBounds.Left + ColumnWidth * columnIndex;
        float top = StaffTop + 24f * int.Clamp(cellIndex, 0, 3);
        return new SKRect(left, top, left + ColumnWidth, top + 24f); 
    }

    /// <summary>
    /// The base header of 50 grows by 35 when any column has both a section and a tempo annotation,
    /// otherwise by 5 when some column has a section; a tempo annotation alone leaves it at 50.
    /// </summary>
    private void SetHeaderHeight()
    {
        HeaderHeight = 50f;
        foreach (var sub in Columns)
        {
            if (sub.HasSection())
            {
                _hasSection = true;
                if (sub.HasTempoAnnotation())
                {
                    _hasSectionAndTempoOverlap = true;
                }
            }
            else if (sub.HasTempoAnnotation())
            {
                _hasTempo = true;
            }
        }
        float staffOffset = 0;
        if (_hasSectionAndTempoOverlap)
        {
            staffOffset = 35f;
        }
        else
        {
            if (_hasSection) staffOffset = 5f;
            if (_hasTempo) staffOffset = System.Math.Max(0f, staffOffset);
        }
        HeaderHeight += staffOffset;
    }

    /// <summary>
    /// Rows that end the track or end with a line break are padded with empty columns, one
    /// last-bar's worth at a time while they stay within maxColumns, so short rows keep a width
    /// near that of full rows. Example: 6 columns, 4 per bar, max 16 gives 10, then 14, then stop;
    /// width 700 / 14 = 50.
    /// </summary>
    private float GetColumnWidth(int maxColumns, float width)
    {
        // Returning early also keeps Columns.Last() from throwing on an empty row.
        if (Count == 0) return 0;
        
        int columnsCount = Count;
        int subdivisionsCount = Columns.Last().Bar.SubdivisionsCount();
        
        while ((IsLastRow || EndsWithLineBreak) && columnsCount + subdivisionsCount <= maxColumns)
        {
            columnsCount += subdivisionsCount;
        }
        
        return width / columnsCount;
    }
}

public partial class TrackLayout
{
    public Renroza.ViewModels.TrackViewModel Track;
    public List<PageLayout> Pages = [];
    public List<SystemLayout> Systems = [];
    
    /// <summary>
    /// Null means no layout has been built yet, so UpdateLayout marks both passes dirty.
    /// </summary>
    private PDFSettings _settings;
    private bool _systemLayoutDirty;
    private bool _pageLayoutDirty;

    public string Artist => Track.Tablature.GetArtist();
    public string SongName => Track.Tablature.Name.Name;
    public string TrackName => Track.Name.Name;
    public string Scale => Track.Instrument.Name;
    public int PagesCount => Pages.Count(p => !p.IsPresentationPage);

    public TrackLayout(Renroza.ViewModels.TrackViewModel track)
    {
        Track = track;
        _settings = null; // Force rebuild
    }

    /// <summary>
    /// Brings the layout up to date first; the page count includes the presentation page when one
    /// is inserted.
    /// </summary>
    public Renroza.ViewModels.PDFPreviewSize Measure(PDFSettings settings)
    {
        UpdateLayout(settings);
        return new Renroza.ViewModels.PDFPreviewSize(settings.GetPageSizePixels(), Pages.Count);
    }

    /// <summary>
    /// The system pass comes before the page pass because pages are built from Systems; each flag
    /// is cleared only after its pass has run.
    /// </summary>
    public void UpdateLayout(PDFSettings settings)
    {
        if (_settings == null)
        {
            _systemLayoutDirty = true;
            _pageLayoutDirty = true;
        }
        else
        {
            InvalidateLayout(_settings, settings);
        }
        _settings = settings;
        SKSize size = _settings.GetPageSizePixels();

        if (_systemLayoutDirty)
        {
            UpdateSystemLayout(size);
            _systemLayoutDirty = false;
        }

        if (_pageLayoutDirty)
        {
            UpdatePageLayout(size);
            _pageLayoutDirty = false;
        }
    }

    /// <summary>
    /// Works in unscaled units: page 800 with margins of 40 at scale 0.5 gives 1440 units, and with
    /// MinColumnWidth 40 that allows 36 columns.
    /// </summary>
    private void UpdateSystemLayout(SKSize pageSize)
    {
        // Calculate available width in "normalized" units (before scaling)
        float width = (pageSize.Width - 2 * _settings.PageHorizontalMargin) / _settings.Scale;
        int maxColumns = (int)(width / _settings.MinColumnWidth);
            
        var system = new SystemLayout();
        Systems.Clear();
        // The presentation header row always precedes the first tablature row.
        Systems.Add(SystemLayout.GetPresentationSystem());
        Systems.Add(system);

        for (int i = 0; i < Track.Bars.Count; i++)
        {
            var bar = Track.Bars[i];
            bool isLineBreak = Track.Tablature.TempoTrack.IsLineBreak(i);
            bool fitsOnCurrentRow = system.Count + bar.SubdivisionsCount() <= maxColumns;
            bool breakNext = isLineBreak || !fitsOnCurrentRow;
            bool isFirstInRow = system.Count == 0;

            // A new row starts on a marked line break or an overflow, but never leaves a row
            // empty, so a bar wider than maxColumns still goes onto an empty row.
            if (breakNext && !isFirstInRow)
            {
                // The closing row takes the break flag of the bar that starts the next row, while
                // the new row records the same flag as StartsWithLineBreak.
                system.FinalizeLayout(isLineBreak, false, maxColumns, width);

                // New row setup
                system = new SystemLayout { StartsWithLineBreak = isLineBreak };
                Systems.Add(system);
            }
                    
            system.AddBar(bar);
        }
        // The final row is marked last so GetColumnWidth pads it.
        system.FinalizeLayout(false, true, maxColumns, width);
    }

    /// <summary>
    /// Greedy fill: systems go onto a page at default spacing while they fit above the footer
    /// limit; on overflow the page is justified to spread its systems over contentHeight.
    /// </summary>
    private void UpdatePageLayout(SKSize pageSize)
    {
        float y = _settings.PageVerticalMargin;
        float vMargin1 = _settings.PageVerticalMargin;
        float vMargin2 = _settings.PageVerticalMargin + _settings.FooterHeight;
        float hMargin = _settings.PageHorizontalMargin;
        // Content height excludes the top margin and the bottom margin plus the footer.
        float contentHeight = pageSize.Height - vMargin1 - vMargin2;
        float contentWidth = pageSize.Width - 2 * hMargin;
        float scale = _settings.Scale;
        float defaultSpacing = _settings.DefaultSystemSpacing * scale;
        float minSpacing = _settings.MinSystemSpacing * scale;
            
        float limit = pageSize.Height - vMargin2;
            
        var page = new PageLayout();
        Pages.Clear();
        Pages.Add(page);
        bool first = true;

        foreach (var system in Systems)
        {
            float visualHeight = system.VisualHeight(scale);

            // Logic check: try to fit system
            if (y + visualHeight <= limit)
            {
                page.Systems.Add(system);
                y += visualHeight + (system.IsPresentationHeader ? 0 : defaultSpacing);
            }
            else
            {
                // Recalculate if pushed to next page (reset spacing logic)
                float currentSystemsHeight = page.Systems.Sum(s => s.VisualHeight(scale));
                // if first then -1
                int currentSystemsCount = first ? page.Systems.Count - 1 : page.Systems.Count;
                // Free space is shared among the gaps with the new system included. Because the
                // presentation header takes no gap, the first page counts one gap fewer. Example:
                // contentHeight 1000, three systems totalling 600, new system 150 gives (1000 −
                // 600 − 150) / 3 ≈ 83.3.
                float adjustedSpacing = (contentHeight - currentSystemsHeight - visualHeight) / (currentSystemsCount);

                if (adjustedSpacing >= minSpacing)
                {
                    // Fits with min spacing
                    page.Systems.Add(system);
                    page.FinalizeLayout(adjustedSpacing, vMargin1, hMargin, contentWidth, scale);

                    page = new PageLayout();
                    y = vMargin1;
                    Pages.Add(page);
                }
                else
                {
                    // Move to next page and justify existing
                    adjustedSpacing = (contentHeight - currentSystemsHeight) / (currentSystemsCount - 1);
                    // Here the new system moves to the next page, and the gaps left on this page
                    // share the space it would have taken.
                    page.FinalizeLayout(adjustedSpacing, vMargin1, hMargin, contentWidth, scale);

                    page = new PageLayout();
                    y = vMargin1;
                    Pages.Add(page);
                    
                    page.Systems.Add(system);
                    y += visualHeight + defaultSpacing;
                }
                first = false;
            }
        }

        // Last page cleanup
        if (page.Systems.Count == 0)
        {
            // A page opened just after a squeezed-in system can stay empty and is dropped;
            // otherwise the last page keeps default spacing and is not justified.
            Pages.Remove(page);
        }
        else
        {
            page.FinalizeLayout(defaultSpacing, vMargin1, hMargin, contentWidth, scale);
        }

        // Insert Presentation Page
        if (_settings.PreviewPresentationPage)
        {
            // Inserted after the layout so it sits first and gets number 0 in the loop below.
            Pages.Insert(0, new PageLayout { IsPresentationPage = true });
        }

        // Final Page Bounds calculation
        y = 0;
        int pageNum = 1;
        // Pages are placed end to end with this gap, e.g. height 1100 gives tops at 0, 1124 and
        // 2248.
        float bg = 24f; // Background gap
            
        foreach (var pg in Pages)
        {
            if (pg.IsPresentationPage) pg.PageNumber = 0;
            else
            {
                pg.PageNumber = pageNum;
                pageNum++;
            }
                
            pg.Bounds = new SKRect(0, y, pageSize.Width, y + pageSize.Height);
            y = pg.Bounds.Bottom + bg;
        }
    }
}
