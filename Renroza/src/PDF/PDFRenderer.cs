/*
 * Draws handpan tablature with SkiaSharp from track and page layouts that are already computed,
 * either into a multi-page PDF file or onto a scrolling preview canvas. Both entry points walk a
 * track's pages and hand each one to RenderPage. RenderPage draws either a presentation page,
 * which holds the header and a drawing of the instrument's notes, or a normal page with its footer
 * and each of its systems. Three fields hold the state for one call: the settings, the target
 * canvas and the system being drawn. The drawing helpers read these fields instead of taking
 * arguments, so they must be set first. All titles, footers and annotations go through
 * SplitIntoRuns, DrawRuns and GetRunsWidth, so characters the regular typeface lacks are drawn
 * with a fallback typeface picked for each code point.
 */
using Avalonia.Platform;
using Renroza.Core;
using Renroza.ViewModels;
using Renroza.Views;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#nullable disable

namespace Renroza.PDF
{
    public class PDFRenderer : IDisposable
    {
        /// <summary>
        /// Settings for the current render, stored by each public entry point and read by every
        /// drawing helper and by the black-and-white colour properties.
        /// </summary>
        PDFSettings _settings;
        /// <summary>
        /// The canvas all helpers draw on. RenderPage replaces it on every call, so in PDF export
        /// it points at the canvas of the page currently being written.
        /// </summary>
        SKCanvas _canvas;
        /// <summary>
        /// The system whose staff, tempo, sections and notes are being drawn. It is set in the loop
        /// in RenderPage before each run of the Draw helpers.
        /// </summary>
        SystemLayout _system;

        /// <summary>
        /// Typefaces are loaded once in the constructor, shared by every paint this class creates,
        /// and released in Dispose.
        /// </summary>
        readonly SKTypeface _regular;
        readonly SKTypeface _medium;
        /// <summary>
        /// Chooses a typeface for each code point when text is split into runs, starting from the
        /// regular typeface.
        /// </summary>
        readonly FontFallbackResolver _fontResolver;

        /// <summary>
        /// Full length of the horizontal finger-roll line under a note. DrawNotes extends half of
        /// it to each side of the cell centre.
        /// </summary>
        const float _fingerRollWidth = 18f;
        /// <summary>
        /// Horizontal gap between the main note text and the subscript or effect text drawn after
        /// it.
        /// </summary>
        const float _noteSpacing = 1f;
        /// <summary>
        /// Baseline of the effect text, relative to the cell's vertical middle. Negative values
        /// move it up.
        /// </summary>
        const float effectOffset = -1;
        const float _subscriptOffset = 2;
        const float _graceNoteOffset = 3;
        SKColor StaffLineColor => Grey500;

        /// <summary>
        /// In black-and-white mode the handpan body and the outline of bottom notes share one
        /// colour, and the text switches between black and a mid grey.
        /// </summary>
        SKColor HandpanBackground => _settings.IsBlackAndWhite ? NoteBackgroundLightGrey : _handpanBackground;
        SKColor HandpanBorder => _settings.IsBlackAndWhite ? NoteBackgroundLightGrey : _handpanBorder;
        SKColor HandpanForeground => _settings.IsBlackAndWhite ? SKColors.Black : _handpanForeground;
        SKColor HandpanForegroundLight => _settings.IsBlackAndWhite ? Grey500 : _handpanForegroundLight;

        /// <summary>
        /// Preview images keyed by page layout. InvalidatePreviewCache disposes every image and
        /// empties the map, and Dispose calls it.
        /// </summary>
        readonly Dictionary<PageLayout, SKImage> _cache = new Dictionary<PageLayout, SKImage>();

        readonly SKColor Grey500 = SKColor.Parse("808080");
        readonly SKColor FooterColor = new SKColor(70, 70, 70);
        readonly SKColor LeftHandColor = SKColor.Parse("4F6FAC");
        readonly SKColor RightHandColor = SKColor.Parse("E99326");
        readonly SKColor PreviewBackground = SKColor.Parse("e6e6e6");
        readonly SKColor DesiredNoteColor = SKColor.Parse("8a8a8a");
        readonly SKColor NoteForegroundRed = SKColor.Parse("782630");
        readonly SKColor NoteForegroundOrange = SKColor.Parse("8F550F");
        readonly SKColor NoteForegroundBlue = SKColor.Parse("233149");
        readonly SKColor NoteForegroundGreen = SKColor.Parse("394E2C");
        readonly SKColor NoteForegroundGrey = SKColor.Parse("333333");

        readonly SKColor NoteBackgroundBlue = SKColor.Parse("6985B8");
        readonly SKColor NoteBackgroundOrange = SKColor.Parse("ECA347");
        readonly SKColor NoteBackgroundRed = SKColor.Parse("C74F5D");
        readonly SKColor NoteBackgroundGreen = SKColor.Parse("8BB174");
        readonly SKColor NoteBackgroundGrey = SKColor.Parse("999999");
        readonly SKColor NoteBackgroundLightBlue = SKColor.Parse("E0E5F0");
        readonly SKColor NoteBackgroundLightOrange = SKColor.Parse("F8DCBA");
        readonly SKColor NoteBackgroundLightRed = SKColor.Parse("F2D6D9");
        readonly SKColor NoteBackgroundLightGreen = SKColor.Parse("DAE6D2");
        readonly SKColor NoteBackgroundLightGrey = SKColor.Parse("D9D9D9");
        readonly SKColor _handpanBackground = SKColor.Parse("c5cedd");
        readonly SKColor _handpanBorder = SKColor.Parse("98A2BC");
        readonly SKColor _handpanForeground = SKColor.Parse("2c3954");
        readonly SKColor _handpanForegroundLight = SKColor.Parse("7887a1");

        /// <summary>
        /// SVG path data that DrawTempoGlyph parses on every call and scales to a fixed height next
        /// to the tempo number.
        /// </summary>
        string _quarterSvgPath = "M60.45,5v66.236c-4.146-3.207-11.431-3.148-18.014,0.567c-8.01,4.521-11.938,12.731-8.773,18.339s12.224,6.489,20.234,1.969  c6.258-3.532,10.005-9.312,9.844-14.348h0.024V5H60.45z";

        public PDFRenderer()
        {
            // Missing font assets fall back to the default typeface (see LoadTypeface), so
            // construction does not depend on the font files being present.
            _regular = LoadTypeface("avares://Notepan/Assets/Fonts/Nunito/Nunito-Regular.ttf");
            _medium = LoadTypeface("avares://Notepan/Assets/Fonts/Nunito/Nunito-Medium.ttf");
            _fontResolver = new FontFallbackResolver(_regular);
        }

        public void Dispose()
        {
            // Cached images are released before the typefaces. After this call the renderer must
            // not be used again, because the shared typefaces are disposed.
            InvalidatePreviewCache();
            _regular.Dispose();
            _medium.Dispose();
        }

        SKTypeface LoadTypeface(string assetPath)
        {
            // The Nunito files are not shipped with the sources: without them the system's default
            // typeface is used, and FontFallbackResolver finds the characters it lacks.
            var uri = new Uri(assetPath);
            if (!AssetLoader.Exists(uri))
                return SKTypeface.Default;
            using var s = AssetLoader.Open(uri);
            return SKTypeface.FromStream(s);
        }

        /// <summary>
        /// Writes every track into one PDF at path. Each track's layout is recomputed with the
        /// given settings first. The track's Pages list must not be empty, since element 0 is read
        /// to check for a presentation page.
        /// </summary>
        public void WritePdfToFile(List<TrackLayout> tracks, PDFSettings settings, string path)
        {
            _settings = settings;
            SKSize pageSize = settings.GetPageSizePoints();
            // Page layouts are built on the pixel page size (see RenderPreview), while PDF pages
            // use point sizes. Scaling by 0.75 maps the layout onto the page, so 800 layout units
            // become 600 points.
            float scale = 0.75f;

            using var fs = File.Create(path);
            using var document = SKDocument.CreatePdf(fs);

            foreach (var track in tracks)
            {
                // The layout must be refreshed before pages are walked, because Pages and the
                // systems inside them come from UpdateLayout.
                track.UpdateLayout(_settings);

                // This changes the track's own page list: a presentation page is placed in front
                // once, and later exports of the same track find it already there.
                if (!track.Pages[0].IsPresentationPage)
                    track.Pages.Insert(0, new PageLayout { IsPresentationPage = true });

                foreach (var page in track.Pages)
                {
                    // Pages without systems are dropped from the PDF. The presentation page is
                    // always kept, because it has no systems by design.
                    if (page.Systems.Count == 0 && !page.IsPresentationPage)
                        continue;

                    // Each page canvas is disposed at the end of its loop step, after EndPage has
                    // finished that page in the document.
                    using var canvas = document.BeginPage(pageSize.Width, pageSize.Height);
                    canvas.Clear(SKColors.White);
                    canvas.Scale(scale);
                    RenderPage(canvas, page, track);
                    document.EndPage();
                }
            }

            // Close completes the PDF. It must run before the file stream is disposed at the end
            // of the method.
            document.Close();
        }

        /// <summary>
        /// Paints the preview of one track. The pages are stacked vertically with a 24-unit gap,
        /// and only pages whose bounds overlap the band between viewportTop and viewportBottom are
        /// drawn. For example, with pages 1100 units tall, the third page is drawn at offset 2 ×
        /// (1100 + 24) = 2248.
        /// </summary>
        public void RenderPreview(SKCanvas canvas, TrackLayout track, PDFSettings settings, float viewportTop, float viewportBottom)
        {
            _settings = settings;
            _canvas = canvas;

            // Despite its name, this paint fills each visible page rectangle with white over the
            // grey preview background.
            using var shadowPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = SKColors.White,
                IsAntialias = true
            };

            float offset = 0;
            var pageSize = settings.GetPageSizePixels();
            var visibleArea = new SKRect(0, viewportTop, pageSize.Width, viewportBottom);

            canvas.Clear(PreviewBackground);

            // Iterates a snapshot copy of the page list, so the loop is not affected if the list
            // is changed while drawing.
            foreach (var page in track.Pages.ToList())
            {
                if (page.Bounds.IntersectsWith(visibleArea))
                {
                    canvas.Save();
                    canvas.Translate(0, offset);

                    canvas.DrawRect(new SKRect(0, 0, pageSize.Width, pageSize.Height), shadowPaint);
                    RenderPage(canvas, page, settings, track);

                    canvas.Restore();
                }

                // The offset grows for every page, drawn or not, so each visible page lands at its
                // own slot in the stack.
                offset += pageSize.Height + 24;
            }
        }

        public void InvalidatePreviewCache()
        {
            foreach (var kvp in _cache)
                kvp.Value.Dispose();
            _cache.Clear();
        }

        /// <summary>
        /// Overload used by the preview. It stores the settings first, because the shared
        /// RenderPage reads them only from the field.
        /// </summary>
        void RenderPage(SKCanvas canvas, PageLayout page, PDFSettings settings, TrackLayout track)
        {
            _settings = settings;
            RenderPage(canvas, page, track);
        }

        /// <summary>
        /// Draws one page on the given canvas. A presentation page gets only its header and handpan
        /// drawing. Any other page gets the page counter, the centred footer and then each system
        /// in turn, with the system scaled by the settings' Scale.
        /// </summary>
        void RenderPage(SKCanvas canvas, PageLayout page, TrackLayout track)
        {
            _canvas = canvas;

            if (page.IsPresentationPage)
            {
                RenderPresentationPage(track);
                return;
            }

            using var footerPaint = new SKPaint
            {
                Typeface = _regular,
                TextSize = 13.5f,
                Color = FooterColor,
                IsAntialias = true,
            };

            // Page counter text such as "3/12", drawn right-aligned 16 units from the right edge
            // and 16 units above the bottom edge.
            string pageOfText = $"{page.PageNumber}/{track.PagesCount}";
            float pageOfTextWidth = footerPaint.MeasureText(pageOfText);

            float footerMargin = 16;
            float x = page.Bounds.Width - pageOfTextWidth - footerMargin;
            float y = page.Bounds.Height - footerMargin;
            _canvas.DrawText(pageOfText, x, y, footerPaint);

            string footer = GetFooter(track);
            var footerRuns = SplitIntoRuns(footer, 0, footerPaint);
            float footerWidth = GetRunsWidth(footerRuns, footerPaint);

            // If the footer with the artist is wider than the page minus both horizontal margins,
            // it is rebuilt without the artist. The shorter text is used even if it still does not
            // fit.
            if (footerWidth > page.Bounds.Width - 2 * _settings.PageHorizontalMargin)
            {
                footer = GetFooter(track, true);
                footerRuns = SplitIntoRuns(footer, 0, footerPaint);
                footerWidth = GetRunsWidth(footerRuns, footerPaint);
            }

            x = (page.Bounds.Width - footerWidth) / 2;
            DrawRuns(footerRuns, footerPaint, y, x);

            foreach (var system in page.Systems.ToList())
            {
                // Must be set before the Draw helpers below, since they read the current system
                // only from this field.
                _system = system;

                if (_system.IsPresentationHeader)
                {
                    // A presentation header system holds no staff. It only gets the song header,
                    // centred across the full page width.
                    DrawHeader(track, _system.VisualBounds.Top, page.Bounds.Width);
                    continue;
                }

                _canvas.Save();
                // Translate, scale, translate back: scales about the system's top-left corner, so
                // that corner stays fixed while the staff contents grow or shrink by Scale.
                _canvas.Translate(system.VisualBounds.Left, system.VisualBounds.Top);
                _canvas.Scale(_settings.Scale);
                _canvas.Translate(-system.VisualBounds.Left, -system.VisualBounds.Top);
                // Order matters. Cell backgrounds go first so lines, text and notes are painted
                // over them, and notes come last so nothing covers them.
                DrawStaffBackground();
                DrawStaffLines();
                DrawSectionsAndAnnotations();
                DrawTempo();
                DrawNotes();
                _canvas.Restore();
            }
        }

        /// <summary>
        /// The header starts at the top margin, and the handpan drawing is sized and centred in the
        /// space left below the header.
        /// </summary>
        void RenderPresentationPage(TrackLayout track)
        {
            var pageSize = _settings.GetPageSizePixels();
            float headerBottom = DrawHeader(track, _settings.PageVerticalMargin, pageSize.Width);
            DrawHandpan(track, headerBottom, pageSize, 500, true);
        }

        /// <summary>
        /// Draws the song name centred at 26 units and, when an artist exists, the artist centred 6
        /// units below at 20 units. Returns the y of the lowest descent so callers can place
        /// content under the header.
        /// </summary>
        float DrawHeader(TrackLayout track, float top, float pageWidth)
        {
            using var headerPaint = new SKPaint
            {
                IsAntialias = true,
                Color = SKColors.Black,
                Typeface = _regular,
                TextSize = 26,
                Style = SKPaintStyle.Fill
            };

            var nameRuns = SplitIntoRuns(track.SongName, 0, headerPaint);
            float nameWidth = GetRunsWidth(nameRuns, headerPaint);
            float nameX = (pageWidth - nameWidth) / 2;
            // FontMetrics.Ascent is negative, so subtracting it places the baseline so that the
            // tallest glyphs start exactly at top.
            float nameBaseline = top - headerPaint.FontMetrics.Ascent;
            DrawRuns(nameRuns, headerPaint, nameBaseline, nameX);

            var y = nameBaseline + headerPaint.FontMetrics.Descent;

            var artist = track.Artist;
            if (!string.IsNullOrEmpty(artist))
            {
                headerPaint.TextSize = 20;
                var artistRuns = SplitIntoRuns(artist, 0, headerPaint);
                float artistWidth = GetRunsWidth(artistRuns, headerPaint);
                float artistX = (pageWidth - artistWidth) / 2;
                float artistBaseline = y + 6 - headerPaint.FontMetrics.Ascent;
                DrawRuns(artistRuns, headerPaint, artistBaseline, artistX);

                y = artistBaseline + headerPaint.FontMetrics.Descent;
            }

            return y;
        }

        /// <summary>
        /// Builds the footer text: the song name, or the localized untitled text when the name is
        /// empty. " - artist" is added when that setting is on, the artist is known and
        /// forceNoArtist is false. " | " and the scale follows for single-track exports, or " | "
        /// and the track name otherwise, when the track-name setting is on.
        /// </summary>
        string GetFooter(TrackLayout track, bool forceNoArtist = false)
        {
            string footer = string.IsNullOrEmpty(track.SongName) ? Core.Localization.Common.Untitled : track.SongName;
            if (!forceNoArtist && _settings.Footer_ShowArtist && !string.IsNullOrEmpty(track.Artist))
                footer += " - " + track.Artist;
            if (_settings.Footer_ShowTrackName)
            {
                if (_settings.IsSingleTrack)
                    footer += " | " + track.Scale;
                else
                    footer += " | " + track.TrackName;
            }

            return footer;
        }

        /// <summary>
        /// Fits the handpan drawing into the area below y and writes a caption under it. The
        /// drawing is designed in a 350-unit square. For example, an 800 by 1100 page with y = 200
        /// leaves 900 units. The size is min(500, 700, 800) = 500 and the scale is 500/350 ≈ 1.43.
        /// The left edge is (800 − 500)/2 = 150, and with fillRemainingSpace the top is 200 + (900
        /// − 500)/2 = 400.
        /// </summary>
        void DrawHandpan(TrackLayout track, float y, SKSize pageSize, float targetHandpanSize, bool fillRemainingSpace)
        {
            float availableHeight = pageSize.Height - y;
            float maxHandpanSize = Math.Min(pageSize.Width - 100, availableHeight - 100);
            targetHandpanSize = Math.Min(targetHandpanSize, maxHandpanSize);
            float scale = targetHandpanSize / 350;

            float handpanLeft = (pageSize.Width - targetHandpanSize) / 2;
            float handpanTop = y;
            if (fillRemainingSpace)
                handpanTop = y + (availableHeight - targetHandpanSize) / 2;

            DrawHandpan(track.Track.Instrument, handpanLeft, handpanTop, scale);

            // Bottom edge of the 350-unit design square after scaling. In the example above this
            // is 400 + 500 = 900.
            float footerY = handpanTop + 350 * scale;
            string footer = track.TrackName;
            // The scale is added in parentheses only when it differs from the track name, so the
            // same text is not shown twice.
            if (footer != track.Scale)
                footer += " (" + track.Scale + ")";

            using var footerPaint = new SKPaint
            {
                Typeface = _regular,
                TextSize = 18,
                Color = SKColors.Black,
                IsAntialias = true,
                Style = SKPaintStyle.Fill
            };

            float footerWidth = footerPaint.MeasureText(footer);
            float lowestNoteBottom = handpanTop + (float)track.Track.Instrument.Notes.Max(n => n.Y + n.Height) * scale;
            float footerX = (pageSize.Width - footerWidth) / 2;
            // The caption baseline goes 40 units below the design square or 60 units below the
            // lowest note, whichever is lower. This keeps notes that reach outside the square from
            // overlapping the caption.
            float footerBaseline = Math.Max(footerY + 40, lowestNoteBottom + 60);
            _canvas.DrawText(footer, footerX, footerBaseline, footerPaint);
        }

        /// <summary>
        /// Draws the instrument in its own 350-unit design space. The canvas is translated to left
        /// and top, then scaled, so note coordinates and sizes from the view model are used
        /// unchanged.
        /// </summary>
        void DrawHandpan(HandpanViewModel handpan, float left, float top, float scale)
        {
            _canvas.Save();
            _canvas.Translate(left, top);
            _canvas.Scale(scale, scale);

            using var paint = new SKPaint
            {
                IsAntialias = true,
                Typeface = _regular,
                TextSize = 16 / scale,
                StrokeWidth = 1f,
                Style = SKPaintStyle.Fill,
                Color = HandpanBackground
            };

            // Body of the instrument: a filled circle of radius 113 centred in the 350-unit
            // square. The notes are drawn over it.
            _canvas.DrawCircle(new SKPoint(175, 175), 113, paint);

            var fm = paint.FontMetrics;
            float fontHeight = -fm.Ascent;

            foreach (var note in handpan.Notes)
            {
                // Notes that IsTakOrFist reports are skipped, so they get no oval and no label.
                if (note.IsTakOrFist())
                    continue; //hand symbols, no rendering

                // Bottom notes are drawn as an outline only. Ding-dome notes are filled with the
                // body colour, and all other notes are filled white.
                if (note.IsBottomNote())
                {
                    paint.Color = HandpanBorder;
                    paint.Style = SKPaintStyle.Stroke;
                }
                else if (note.IsDingDome())
                {
                    paint.Color = HandpanBackground;
                    paint.Style = SKPaintStyle.Fill;
                }
                else
                {
                    paint.Color = SKColors.White;
                    paint.Style = SKPaintStyle.Fill;
                }

                float x = (float)note.CenterX;
                float y = (float)note.CenterY;
                // Rotated notes are turned about their own centre: translate to the centre,
                // rotate, translate back. Save and Restore keep the rotation from leaking into
                // later notes.
                if (note.Rotation != 0)
                {
                    _canvas.Save();
                    _canvas.Translate(x, y);
                    _canvas.RotateDegrees((float)note.Rotation);
                    _canvas.Translate(-x, -y);
                    _canvas.DrawOval(new SKPoint(x, y), new SKSize((float)note.Width / 2, (float)note.Height / 2), paint);
                    _canvas.Restore();
                }
                else
                {
                    _canvas.DrawOval(new SKPoint(x, y), new SKSize((float)note.Width / 2, (float)note.Height / 2), paint);
                }

                if (note.NoteSample != null)
                {
                    paint.Color = HandpanForeground;
                    paint.Style = SKPaintStyle.Fill;
                    string text = note.NoteSample.DisplayName;

                    // With note names shown, only the display name is drawn, centred on both axes
                    // by its measured bounds. Otherwise the name sits just above the centre and
                    // the notation just below it.
                    if (_settings.ShowNoteNames)
                    {
                        // Single centered text
                        var bounds = new SKRect();
                        float textWidth = paint.MeasureText(text, ref bounds);
                        float textX = x - textWidth / 2;
                        float textY = y - bounds.MidY;
                        _canvas.DrawText(text, textX, textY, paint);
                    }
                    else
                    {
                        // First text (name)
                        float gap = 2;
                        float textWidth = paint.MeasureText(text);
                        float textX = x - textWidth / 2;
                        float textY = y - gap / 2;
                        _canvas.DrawText(text, textX, textY, paint);

                        // Second text (notation)
                        if (!note.IsDingDome())
                            paint.Color = HandpanForegroundLight;
                        textWidth = paint.MeasureText(note.Notation);
                        textX = x - textWidth / 2;
                        textY = y + fontHeight + gap / 2;
                        _canvas.DrawText(note.Notation, textX, textY, paint);
                    }
                }
            }

            _canvas.Restore();
        }

        /// <summary>
        /// Draws the staff of the current system. Each of its 4 cells is 24 units tall, so the
        /// staff spans StaffTop to StaffTop + 96, and one thin horizontal line runs through its
        /// middle at StaffTop + 48. A vertical line is drawn at the left edge of each column, its
        /// kind depending on where the column falls in the bar.
        /// </summary>
        void DrawStaffLines()
        {
            float x = _system.VisualBounds.Left;
            float staffLineY = _system.StaffTop + 48;

            using var staffLineBarPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 2
            };

            using var staffLinePaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = StaffLineColor,
                StrokeWidth = 0.5f
            };

            using var staffLineTextPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = StaffLineColor,
                Typeface = _regular,
                TextSize = 13
            };

            _canvas.DrawLine(new SKPoint(_system.VisualBounds.Left, staffLineY), new SKPoint(_system.ContentRight, staffLineY), staffLinePaint);

            foreach (var column in _system.Columns)
            {
                if (column.IsBarFirstSubdivision)
                {
                    DrawStaffBarLine(0, 4, staffLineBarPaint);
                    float textWidth = staffLineTextPaint.MeasureText(column.BarNumberString);
                    _canvas.DrawText(column.BarNumberString, x - textWidth / 2, _system.StaffTop - 6, staffLineTextPaint);
                }
                else if (column.IsBeatFirstSubdivision)
                {
                    DrawStaffBarLine(0, 4, staffLinePaint);
                }
                else if (_settings.DrawSubdivisionLines)
                {
                    // Subdivision lines are optional and shorter. Normal ones span cells 1 to 3,
                    // StaffTop + 24 to + 72. A second split column spans 1.5 to 2.5, StaffTop + 36
                    // to + 60.
                    if (column.IsSecondSplitColumn)
                        DrawStaffBarLine(1.5f, 2.5f, staffLinePaint);
                    else
                        DrawStaffBarLine(1, 3, staffLinePaint);
                }

                x += _system.ColumnWidth;
            }

            // After the loop x has moved past the last column, so this closes the system with a
            // thick line at its right end.
            DrawStaffBarLine(0, 4, staffLineBarPaint);

            // Reads x at call time rather than at definition, so it always draws at the current
            // column's left edge.
            void DrawStaffBarLine(float fromCellIndex, float toCellIndex, SKPaint paint)
            {
                _canvas.DrawLine(new SKPoint(x, _system.StaffTop + fromCellIndex * 24), new SKPoint(x, _system.StaffTop + toCellIndex * 24), paint);
            }
        }

        /// <summary>
        /// Draws two things for each column. Text annotations sit on white boxes just above the
        /// staff. Section and subsection labels appear at the start of each bar, at the system's
        /// SectionTop. The section name is inside a rectangle drawn 8 units wider on each side than
        /// the text.
        /// </summary>
        void DrawSectionsAndAnnotations()
        {
            float x = _system.VisualBounds.Left;
            float y = _system.StaffTop;

            using var annotationPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = SKColors.Black,
                Typeface = _regular,
                TextSize = 14.5f,
            };

            using var annotationBackgroundPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = SKColors.White
            };

            using var sectionTextPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = SKColors.Black,
                Typeface = _regular,
                TextSize = 18,
            };

            using var sectionBackgroundPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 1f,
            };

            var fm = sectionTextPaint.FontMetrics;
            float sectionHeight = -fm.Ascent + fm.Descent;
            float sectionBlockTop = _system.SectionTop;
            float sectionBlockBottom = sectionBlockTop + sectionHeight + 6;
            // Text starts 3 units below the top of the section block. The block is the text height
            // plus 6 units, so 3 units of padding are left above and below.
            float sectionTextBaseline = sectionBlockTop + 3 + -fm.Ascent;

            foreach (var column in _system.Columns)
            {
                if (!string.IsNullOrEmpty(column.Annotation))
                {
                    float left = x + (float)RR.Metrics.GetAnnotationLeftMargin(column);
                    float annTextTop = _system.StaffTop - 6;

                    var annRuns = SplitIntoRuns(column.Annotation, left, annotationPaint);
                    if (annRuns.Count > 0)
                    {
                        var lastRun = annRuns.Last();
                        var runBounds = new SKRect();
                        // The paint takes the last run's typeface so its measured width and bounds
                        // match how that run will be drawn.
                        annotationPaint.Typeface = lastRun.Typeface;
                        float lastRunWidth = annotationPaint.MeasureText(lastRun.Text, ref runBounds);
                        float totalAnnWidth = (lastRun.X + lastRunWidth) - left;
                        float xShift = 0;

                        // An annotation that would run more than 20 units past the content's right
                        // edge is moved left to end at ContentRight, and every run is shifted by
                        // the same amount. For example, runs spanning 100 to 180 with ContentRight
                        // = 150 pass 170, so left becomes 70 and xShift becomes −30.
                        if (left + totalAnnWidth > _system.ContentRight + 20)
                        {
                            left = _system.ContentRight - totalAnnWidth;
                            xShift = left - annRuns.First().X;
                        }

                        // runBounds.Top is negative, above the baseline, so the white box starts
                        // at the top of the last run's glyphs. It ends 2 units above the staff, so
                        // the staff line stays visible.
                        float annBoxTop = annTextTop + runBounds.Top;
                        float annBoxHeight = _system.StaffTop - annBoxTop - 2;
                        _canvas.DrawRect(left, annBoxTop, totalAnnWidth, annBoxHeight, annotationBackgroundPaint);

                        DrawRuns(annRuns, annotationPaint, annTextTop, xShift);
                    }
                }

                if (column.IsBarFirstSubdivision)
                {
                    var bar = column.Tablature.TempoTrack.Bars[column.BarIndex];
                    float subsectionStartX = 0;
                    if (!string.IsNullOrEmpty(bar.Section))
                    {
                        float sectionTextX = x + 8;
                        var sectionRuns = SplitIntoRuns(bar.Section, sectionTextX, sectionTextPaint);
                        float sectionWidth = GetRunsWidth(sectionRuns, sectionTextPaint);
                        var sectionBoxRect = new SKRect(x, sectionBlockTop, x + sectionWidth + 16, sectionBlockBottom);
                        // A subsection that follows a section starts 8 units after the section
                        // box. Without a section it starts at the column's left edge.
                        subsectionStartX = sectionBoxRect.Width + 8;
                        _canvas.DrawRect(sectionBoxRect, sectionBackgroundPaint);
                        // The runs already hold absolute x positions from sectionTextX, so no
                        // extra offset is passed.
                        DrawRuns(sectionRuns, sectionTextPaint, sectionTextBaseline);
                    }

                    if (!string.IsNullOrEmpty(bar.Subsection))
                    {
                        float subsectionTextX = x + subsectionStartX;
                        var subsectionRuns = SplitIntoRuns(bar.Subsection, subsectionTextX, sectionTextPaint);
                        DrawRuns(subsectionRuns, sectionTextPaint, sectionTextBaseline);
                    }
                }

                x += _system.ColumnWidth;
            }
        }

        /// <summary>
        /// Draws the tempo marks and the accel./rall. lines of the current system from each
        /// column's tempo annotation type. tempoLineLeft holds the start of a line still open. A
        /// line opens after a TransitionBegin glyph, or at ContentLeft when the system starts in
        /// the middle of a transition. It closes before the next pivot or end glyph.
        /// </summary>
        void DrawTempo()
        {
            using var tempoPaint = new SKPaint
            {
                IsAntialias = true,
                Typeface = _regular,
                Color = SKColors.Black,
                Style = SKPaintStyle.Fill,
                StrokeWidth = 1,
            };

            float y = _system.TempoTop;

            float? tempoLineLeft = null;
            if (_system.Columns[0].TempoAnnotation_Type == TempoDrawing.Transition)
            {
                tempoLineLeft = _system.ContentLeft;
            }

            for (int i = 0; i < _system.Columns.Count; i++)
            {
                var column = _system.Columns[i];
                // Transition columns lie inside a line and have no glyph of their own, so they are
                // skipped here.
                if (!column.HasTempoAnnotation() || column.TempoAnnotation_Type == TempoDrawing.Transition)
                    continue;

                float scale = 1;
                Anchor anchor = Anchor.TopLeft;
                float x = _system.ContentLeft + i * _system.ColumnWidth;
                // A pivot glyph is drawn at 85% size and right-anchored 10 units before the end of
                // its column. An end glyph at the end of the tablature goes to ContentRight and is
                // right-anchored when it would fall within 20 units of the visual right edge.
                if (column.TempoAnnotation_Type == TempoDrawing.TransitionPivot)
                {
                    scale = 0.85f;
                    anchor = Anchor.TopRight;
                    x += _system.ColumnWidth - 10;
                }
                else if (column.TempoAnnotation_Type == TempoDrawing.TransitionEnd_TablatureEnd)
                {
                    x = _system.ContentRight;
                    if (x > _system.VisualBounds.Right - 20)
                        anchor = Anchor.TopRight;
                }

                float w = DrawTempoGlyph(column.TempoAnnotation_Value, x, y, anchor, scale, tempoPaint);

                switch (column.TempoAnnotation_Type)
                {
                    case TempoDrawing.TransitionBegin:
                        // The line starts 8 units after the right end of the glyph. For a glyph
                        // drawn at x = 300 with width 60 this gives 368.
                        tempoLineLeft = x + w + 2 + 6;
                        break;
                    case TempoDrawing.TransitionPivot:
                    case TempoDrawing.TransitionEnd:
                    case TempoDrawing.TransitionEnd_TablatureEnd:
                        if (tempoLineLeft != null)
                        {
                            // The right end of the line keeps clear of the glyph. For a
                            // right-anchored glyph this is its left side minus 6, and for a
                            // left-anchored one it is x − 4. The call subtracts another 6.
                            float tempoLineRight = anchor == Anchor.TopRight ? x - w - 6 : x - 4;
                            bool isRallentendo = column.IsRallentendo();
                            DrawTempoTransitionLine((float)tempoLineLeft, tempoLineRight - 6, y, isRallentendo, tempoPaint);
                            tempoLineLeft = null;
                        }
                        break;
                }
            }

            var lastColumn = _system.Columns.Last();
            // A transition still open when the system ends runs to the content's right edge, so
            // the next system can continue it from its ContentLeft.
            if (lastColumn.TempoAnnotation_Type == TempoDrawing.Transition && tempoLineLeft != null)
            {
                bool isRallentendo = lastColumn.IsRallentendo();
                DrawTempoTransitionLine((float)tempoLineLeft, _system.ContentRight, y, isRallentendo, tempoPaint);
            }
        }

        /// <summary>
        /// Draws the path glyph scaled to 22 units tall, followed by " = tempo" at 14 units. The
        /// whole mark is scaled by scale and returns (glyph width + text width) × scale. Every mark
        /// is moved 12 units left of x. A right-anchored mark is also moved left by its total
        /// width, so it ends 12 units before x. Reduced marks are also lowered 2 units.
        /// </summary>
        float DrawTempoGlyph(float tempoValue, float x, float y, Anchor anchor, float scale, SKPaint paint)
        {
            using var path = SKPath.ParseSvgPathData(_quarterSvgPath);
            path.GetBounds(out SKRect pathBounds);

            const float targetHeight = 22;
            float glyphScale = targetHeight / pathBounds.Height;

            // Changes the caller's shared paint. DrawTempoTransitionLine sets its own size before
            // it measures.
            paint.TextSize = 14;
            string tempoValueStr = " = " + tempoValue;
            float textWidth = paint.MeasureText(tempoValueStr);

            float width = pathBounds.Width * glyphScale;
            float totalWidth = (textWidth + width) * scale;

            x = anchor == Anchor.TopRight ? x - totalWidth - 12 : x - 12;
            y = scale < 1 ? y + 2 : y;

            _canvas.Save();
            _canvas.Translate(x, y);
            _canvas.Scale(scale);

            _canvas.Save();
            _canvas.Scale(glyphScale);
            _canvas.DrawPath(path, paint);
            _canvas.Restore();

            // Fixed offsets in the mark's local frame: the text starts 18 units right of the
            // glyph's origin, with its baseline 17.6 units down.
            float textX = 18;
            float textY = 17.6f;
            _canvas.DrawText(tempoValueStr, textX, textY, paint);

            _canvas.Restore();

            return totalWidth;
        }

        /// <summary>
        /// Draws a thin grey line from x1 to x2 about 13 units below y. It is led by "rall." or
        /// "accel." only if the span minus the label is more than 50 units. For example, with x1 =
        /// 100, x2 = 300 and a 30-unit label, 170 &gt; 50, so the label goes at 100 and the line
        /// runs from 136 to 300.
        /// </summary>
        void DrawTempoTransitionLine(float x1, float x2, float y, bool rallentendo, SKPaint paint)
        {
            paint.TextSize = 12;
            y += 13.200001f;
            string text = rallentendo ? "rall." : "accel.";
            float textWidth = paint.MeasureText(text);

            if (x2 - x1 - textWidth > 50)
            {
                _canvas.DrawText(text, x1, y + 3, paint);
                x1 += textWidth + 6;
            }

            using var linePaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 0.5f,
                Color = Grey500,
                IsAntialias = true
            };

            _canvas.DrawLine(x1, y, x2, y, linePaint);
        }

        /// <summary>
        /// Fills the cells of the current system that have a background colour. A system has 4
        /// cells per column, and the rectangles come from GetCellRect, so they match the cells
        /// DrawNotes centres its text in.
        /// </summary>
        void DrawStaffBackground()
        {
            using var backgroundPaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = StaffLineColor
            };

            for (int i = 0; i < _system.Columns.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    TablatureNote note = _system.Columns[i][j];
                    if (note.Background != Core.RenrozaColor.None)
                    {
                        SKRect bounds = _system.GetCellRect(i, j);
                        backgroundPaint.Color = GetBackgroundColor(note.Background);
                        _canvas.DrawRect(bounds, backgroundPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a background colour to a fill. In black-and-white mode Black stays black, plain and
        /// dark colours become the mid grey, light colours become the light grey, and anything else
        /// becomes white. In colour mode each value has its own fill, and dark values reuse the
        /// note foreground palette as fills. Unknown values become white.
        /// </summary>
        SKColor GetBackgroundColor(Core.RenrozaColor background)
        {
            if (_settings.IsBlackAndWhite)
                return background switch
                {
                    Core.RenrozaColor.Black => SKColors.Black,
                    Core.RenrozaColor.Grey or Core.RenrozaColor.Orange or Core.RenrozaColor.Blue or Core.RenrozaColor.Green or Core.RenrozaColor.Red => NoteBackgroundGrey,
                    Core.RenrozaColor.DarkGrey or Core.RenrozaColor.DarkBlue or Core.RenrozaColor.DarkGreen or Core.RenrozaColor.DarkRed => NoteBackgroundGrey,
                    Core.RenrozaColor.LightGrey or Core.RenrozaColor.LightOrange or Core.RenrozaColor.LightBlue or Core.RenrozaColor.LightGreen or Core.RenrozaColor.LightRed => NoteBackgroundLightGrey,
                    _ => SKColors.White
                };
            else
                return background switch
                {
                    Core.RenrozaColor.Blue => NoteBackgroundBlue,
                    Core.RenrozaColor.Orange => NoteBackgroundOrange,
                    Core.RenrozaColor.Red => NoteBackgroundRed,
                    Core.RenrozaColor.Grey => NoteBackgroundGrey,
                    Core.RenrozaColor.Green => NoteBackgroundGreen,
                    Core.RenrozaColor.Black => SKColors.Black,
                    Core.RenrozaColor.LightBlue => NoteBackgroundLightBlue,
                    Core.RenrozaColor.LightOrange => NoteBackgroundLightOrange,
                    Core.RenrozaColor.LightRed => NoteBackgroundLightRed,
                    Core.RenrozaColor.LightGrey => NoteBackgroundLightGrey,
                    Core.RenrozaColor.LightGreen => NoteBackgroundLightGreen,
                    Core.RenrozaColor.DarkBlue => NoteForegroundBlue,
                    Core.RenrozaColor.DarkRed => NoteForegroundRed,
                    Core.RenrozaColor.DarkGreen => NoteForegroundGreen,
                    Core.RenrozaColor.DarkGrey => NoteForegroundGrey,
                    _ => SKColors.White
                };
        }

        /// <summary>
        /// Draws the note text of every cell in the current system. Cells with no notation and no
        /// desired note are skipped. A cell with only a desired note shows it as a note name in the
        /// desired-note colour, and nothing else is drawn for it. The dot notation becomes a small
        /// filled circle. Finger rolls add an 18-unit line at 88% of the cell height.
        /// </summary>
        void DrawNotes()
        {
            using var notePaint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Typeface = _regular,
            };

            for (int i = 0; i < _system.Columns.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    TablatureNote note = _system.Columns[i][j];
                    var visualNotation = note.GetVisualNotation(_settings.ShowNoteNames);

                    if (visualNotation == null && note.DesiredNote == null)
                        continue;

                    SKRect cell = _system.GetCellRect(i, j);

                    if (visualNotation == null) // Desired note draw and continue
                    {
                        notePaint.Color = GetDesiredNoteForegroundBrush(note.Background);
                        visualNotation = new NoteNameVisualNotation(note.DesiredNote);
                        DrawNote(note, visualNotation, cell, notePaint);
                        continue;
                    }

                    notePaint.Color = GetNoteForegroundColor(note.Background, note.IsRightHand());

                    if (visualNotation.Main == "•") //neutral
                    {
                        // The dot's radius follows FontScale, so it grows with the note text: 2.5
                        // units at FontScale 1 and 5 at 2.
                        _canvas.DrawCircle(new SKPoint(cell.MidX, cell.MidY), 2.5f * _settings.FontScale, notePaint);
                    }
                    else
                    {
                        DrawNote(note, visualNotation, cell, notePaint);
                    }

                    if (note.IsFingerRoll)
                    {
                        float lineY = cell.Top + 0.88f * cell.Height;
                        float width = _fingerRollWidth / 2;
                        _canvas.DrawLine(new SKPoint(cell.MidX - width, lineY), new SKPoint(cell.MidX + width, lineY), notePaint);
                    }
                }
            }
        }

        /// <summary>
        /// Centres the main text in the cell: horizontally by its measured width, and vertically by
        /// putting the baseline half a cap height below the middle. The octave subscript is
        /// appended to the main text unless ShowOctaveAsSubscript is on. Then it is drawn after the
        /// main text at 13.5 units, 2 units lower. Effect text and the grace-note "*" are placed
        /// relative to the same main text.
        /// </summary>
        void DrawNote(TablatureNote note, VisualNotation notation, SKRect cell, SKPaint paint)
        {
            // Reset on every call because the same paint is shared across cells, and the subscript
            // and effect steps below change its size.
            paint.TextSize = 17 * _settings.FontScale;
            string text = string.IsNullOrEmpty(notation.Subscript) || _settings.ShowOctaveAsSubscript ? notation.Main : notation.Main + notation.Subscript;
            float textWidth = paint.MeasureText(text);
            float main_x = cell.MidX - textWidth / 2;
            float main_y = cell.MidY + paint.FontMetrics.CapHeight / 2;
            _canvas.DrawText(text, main_x, main_y, paint);

            if (!string.IsNullOrEmpty(notation.Subscript) && _settings.ShowOctaveAsSubscript)
            {
                paint.TextSize = 13.5f * _settings.FontScale;
                _canvas.DrawText(notation.Subscript, main_x + textWidth + _noteSpacing, main_y + _subscriptOffset, paint);
            }

            if (note.Effect != NoteEffect.None)
            {
                //render effect here
                paint.TextSize = 12 * _settings.FontScale;
                float effect_y = cell.MidY + effectOffset;

                // With note names and subscripts both shown, the effect is raised 3 more units.
                if (_settings.ShowNoteNames && _settings.ShowOctaveAsSubscript)
                    effect_y = effect_y - 3;

                _canvas.DrawText(note.GetEffectNotation(), main_x + textWidth + _noteSpacing, effect_y, paint);
            }

            if (note.IsGraceNote)
            {
                paint.TextSize = 17 * _settings.FontScale;
                // The grace-note marker sits 8 units left of the main text, with its baseline 3
                // units below the cell middle.
                _canvas.DrawText("*", main_x - 8, cell.MidY + _graceNoteOffset, paint);
            }
        }

        /// <summary>
        /// Chooses the text colour that contrasts with the cell fill. In black-and-white mode it is
        /// white on plain, dark and black fills, and black otherwise. In colour mode it is white on
        /// plain, dark and black fills, and a matching dark tone on light fills. Cells without a
        /// listed fill use the right-hand or left-hand colour.
        /// </summary>
        SKColor GetNoteForegroundColor(Core.RenrozaColor background, bool isRightHand)
        {
            if (_settings.IsBlackAndWhite)
            {
                switch (background)
                {
                    case Core.RenrozaColor.Red:
                    case Core.RenrozaColor.Orange:
                    case Core.RenrozaColor.Blue:
                    case Core.RenrozaColor.Green:
                    case Core.RenrozaColor.Grey:
                    case Core.RenrozaColor.Black:
                    case Core.RenrozaColor.DarkBlue:
                    case Core.RenrozaColor.DarkRed:
                    case Core.RenrozaColor.DarkGreen:
                    case Core.RenrozaColor.DarkGrey:
                        return SKColors.White;

                    default:
                        return SKColors.Black;
                }
            }
            else
            {
                switch (background)
                {
                    case Core.RenrozaColor.Red: return SKColors.White;
                    case Core.RenrozaColor.Orange: return SKColors.White;
                    case Core.RenrozaColor.Blue: return SKColors.White;
                    case Core.RenrozaColor.Green: return SKColors.White;
                    case Core.RenrozaColor.Grey: return SKColors.White;
                    case Core.RenrozaColor.LightBlue: return NoteForegroundBlue;
                    case Core.RenrozaColor.LightOrange: return NoteForegroundOrange;
                    case Core.RenrozaColor.LightRed: return NoteForegroundRed;
                    case Core.RenrozaColor.LightGreen: return NoteForegroundGreen;
                    case Core.RenrozaColor.LightGrey: return NoteForegroundGrey;
                    case Core.RenrozaColor.Black: return SKColors.White;
                    case Core.RenrozaColor.DarkBlue: return SKColors.White;
                    case Core.RenrozaColor.DarkRed: return SKColors.White;
                    case Core.RenrozaColor.DarkGreen: return SKColors.White;
                    case Core.RenrozaColor.DarkGrey: return SKColors.White;
                    default: return isRightHand ? RightHandColor : LeftHandColor;
                }
            }
        }

        /// <summary>
        /// Colour for a desired note shown without notation. It ignores black-and-white mode: white
        /// on plain and black fills, black on light fills, and the desired-note colour for every
        /// other value, including the dark variants.
        /// </summary>
        SKColor GetDesiredNoteForegroundBrush(Core.RenrozaColor background)
        {
            switch (background)
            {
                case Core.RenrozaColor.Red:
                case Core.RenrozaColor.Orange:
                case Core.RenrozaColor.Blue:
                case Core.RenrozaColor.Green:
                case Core.RenrozaColor.Grey:
                case Core.RenrozaColor.Black: return SKColors.White;

                case Core.RenrozaColor.LightBlue:
                case Core.RenrozaColor.LightOrange:
                case Core.RenrozaColor.LightRed:
                case Core.RenrozaColor.LightGreen:
                case Core.RenrozaColor.LightGrey: return SKColors.Black;

                default: return DesiredNoteColor;
            }
        }

        /// <summary>
        /// Splits text into runs of consecutive code points that resolve to the same typeface. Each
        /// run records its absolute starting x, found by measuring the runs before it from startX.
        /// For example, if three characters resolve to typeface A and a following surrogate pair to
        /// B, the result is ("abc", A, startX) and (pair, B, startX + width of "abc"). Empty or
        /// null text gives an empty list.
        /// </summary>
        List<FontRun> SplitIntoRuns(string text, float startX, SKPaint basePaint)
        {
            var runs = new List<FontRun>();
            if (string.IsNullOrEmpty(text))
                return runs;

            // Starting with the first code point's typeface means the check at i = 0 always
            // matches, so no empty run is flushed.
            var currentTypeface = _fontResolver.GetTypefaceForCodepoint(char.ConvertToUtf32(text, 0));
            int currentStart = 0;
            float x = startX;

            void FlushRun(int end)
            {
                string runText = text[currentStart..end];
                runs.Add(new FontRun(runText, currentTypeface, x));
                // This leaves the typeface of the last flushed run on the caller's paint. DrawRuns
                // and GetRunsWidth set the typeface per run themselves.
                basePaint.Typeface = currentTypeface;
                x += basePaint.MeasureText(runText);
            }

            for (int i = 0; i < text.Length;)
            {
                int codepoint = char.ConvertToUtf32(text, i);
                var typeface = _fontResolver.GetTypefaceForCodepoint(codepoint);

                if (typeface != currentTypeface)
                {
                    FlushRun(i);
                    currentStart = i;
                    currentTypeface = typeface;
                }

                // A surrogate pair is looked up as one code point and skipped as two chars, so
                // runs never split a pair.
                i += char.IsSurrogatePair(text, i) ? 2 : 1;
            }

            // The final run is added without measuring it, since nothing follows it.
            string lastText = text[currentStart..]; // last run
            runs.Add(new FontRun(lastText, currentTypeface, x));

            return runs;
        }

        /// <summary>
        /// Draws each run at its stored x plus xOffset on the shared baseline y, switching the
        /// paint's typeface for each run. The paint is left with the last run's typeface.
        /// </summary>
        void DrawRuns(List<FontRun> runs, SKPaint paint, float y, float xOffset = 0)
        {
            foreach (var run in runs)
            {
                paint.Typeface = run.Typeface;
                _canvas.DrawText(run.Text, run.X + xOffset, y, paint);
            }
        }

        /// <summary>
        /// Width from the first run's start to the end of the last run, measured with the last
        /// run's typeface. This equals the total width because each run's x already includes the
        /// widths before it. It returns 0 for no runs.
        /// </summary>
        float GetRunsWidth(List<FontRun> runs, SKPaint paint)
        {
            if (runs.Count == 0)
                return 0;

            var last = runs.Last();
            paint.Typeface = last.Typeface;
            float lastRunWidth = paint.MeasureText(last.Text);
            float firstRunX = runs.First().X;
            return (last.X + lastRunWidth) - firstRunX;
        }

        /// <summary>
        /// One piece of text drawn with a single typeface, starting at absolute x.
        /// </summary>
        record FontRun(string Text, SKTypeface Typeface, float X);

        readonly record struct PaintCacheKey(SKTypeface Typeface, float FontSize);
    }
}
