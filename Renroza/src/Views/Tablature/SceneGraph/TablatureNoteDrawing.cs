/*
 * Builds the drawing for one tablature cell. A static factory reads the note and the shared editor
 * settings, picks a colour, and fills in the optional text parts (main notation, subscript, right
 * and left exponents) or a ghost dot, plus a finger-roll bar. It then places every text part
 * around the main one inside the cell. Texts are held in static caches keyed by text, unscaled
 * size and colour, and each cached text is wrapped in a fresh TextDrawing so every note keeps its
 * own position. Call ResetCache whenever the font scale changes, because the keys hold only the
 * unscaled size.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Renroza.Core;
using Renroza.Services;
using Renroza.ViewModels;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph;

public class TablatureNoteDrawing
{
    private bool _useGlyphRun = false;

    /// <summary>
    /// Shared by every instance. A hit returns the same FormattedText object, so the scale in force
    /// when it was first built stays with it until ResetCache runs.
    /// </summary>
    private static readonly Dictionary<TextCacheKey, FormattedText> _cache = [];
    private static readonly Dictionary<TextCacheKey, GlyphRunDrawing> _glyphCache = [];

    private TextDrawing _main, _subscript, _leftExponent, _rightExponent;
    private DrawingGroup _drawingGroup;

    public const double _fingerRollWidth = 18;

    /// <summary>
    /// A one-pixel gap between the main text and its neighbours, grown with the font scale; for
    /// example, 1.5 at scale 1.5.
    /// </summary>
    private double _horizontalSpacing => 1 * Settings.TablatureFontScale;

    /// <summary>
    /// The editor's display settings, shared by every editor.
    /// </summary>
    private static EditorSettingsViewModel Settings => IoC.Get<EditorSettingsViewModel>();

    /// <summary>
    /// Clears both caches so that the next GetTextDrawing call rebuilds text at the current font
    /// scale.
    /// </summary>
    public static void ResetCache()
    {
        _cache.Clear();
        _glyphCache.Clear();
    }

    /// <summary>
    /// Each part is optional, hence the null checks. The geometry group is drawn first so that text
    /// is painted on top of the ghost dot or roll bar.
    /// </summary>
    public void Draw(DrawingContext context)
    {
        _drawingGroup?.Draw(context);
        _main?.Draw(context);
        _subscript?.Draw(context);
        _leftExponent?.Draw(context);
        _rightExponent?.Draw(context);
    }

    /// <summary>
    /// Returns null when there is nothing to show. A non-empty tempNotation overrides the note's
    /// own notation. A desired note wins over both: its name is drawn with the placeholder brush,
    /// and no ghost dot or finger roll is added.
    /// </summary>
    public static TablatureNoteDrawing GetDrawing(TablatureNote note, Rect cell, string tempNotation)
    {
        VisualNotation notation = string.IsNullOrEmpty(tempNotation)
            ? note.GetVisualNotation(Settings.ShowNoteNames)
            : new(tempNotation);

        // After this check, notation can be null only when a desired note exists, and that branch
        // replaces it, so the else branch below always has a notation.
        if (notation == null && note.DesiredNote == null)
            return null;

        TablatureNoteDrawing drawing = new();

        if (note.DesiredNote != null)
        {
            // Create a placeholder to display the desired note name.
            var foregroundPlaceholder = GetPlaceholderForegroundBrush(note.Background);
            notation = new NoteNameVisualNotation(note.DesiredNote);
            drawing.AddNote(foregroundPlaceholder, cell, note, notation, isDesiredNote: true);
        }
        else
        {
            var foreground = GetNoteForegroundBrush(note.Background, note.IsRightHand());

            // A main text equal to the bullet sign is drawn as a filled dot instead of text, so no
            // effect, subscript or grace mark is added for it.
            if (notation.Main == "•")
                drawing.AddGhostNote(foreground, cell);
            else
                drawing.AddNote(foreground, cell, note, notation, isDesiredNote: false);

            if (note.IsFingerRoll)
                drawing.AddFingerRoll(foreground, cell);
        }

        // Determine the position of everything and add it
        drawing.SetLocation(cell);

        return drawing;
    }

    /// <summary>
    /// Fills only the text fields; their positions come later from SetLocation. For example, Main
    /// "C" with Subscript "4" gives "C" at 17 and "4" at 13 when UseSubscriptForOctave is on, and
    /// otherwise one text "C4" at 17.
    /// </summary>
    private void AddNote(SolidColorBrush brush, Rect cell, TablatureNote note, VisualNotation notation, bool isDesiredNote)
    {
        // Main
        if (string.IsNullOrEmpty(notation.Subscript))
            _main = GetTextDrawing(notation.Main, 17, brush);
        else if (Settings.UseSubscriptForOctave)
        {
            _main = GetTextDrawing(notation.Main, 17, brush);
            _subscript = GetTextDrawing(notation.Subscript, 13, brush);
        }
        else
            _main = GetTextDrawing(notation.Main + notation.Subscript, 17, brush);

        // Effects
        if (note.Effect != NoteEffect.None)
        {
            // Effect text starts at size 12 and drops to 11.5 when note names are shown. All sizes
            // here are unscaled.
            var fontSize = 12.0;
            
            if (Settings.ShowNoteNames)
                fontSize -= 0.5;

            _rightExponent = GetTextDrawing(note.GetEffectNotation(), fontSize, brush);
        }

        // Grace notes
        if (note.IsGraceNote)
            _leftExponent = GetTextDrawing("*", 17, brush); 
    }

    /// <summary>
    /// The sizes passed in are unscaled and are multiplied by TablatureFontScale only when text is
    /// built; for example, 17 at scale 1.5 gives 25.5. The cache key holds the unscaled size, so
    /// after a scale change lookups still hit old entries until ResetCache runs.
    /// </summary>
    private TextDrawing GetTextDrawing(string text, double fontSize, SolidColorBrush brush)
    {
        TextCacheKey key = new(text, fontSize, brush.Color);

        if (_useGlyphRun)
        {
            if (_glyphCache.TryGetValue(key, out var cachedGlyphRun))
                return new TextDrawing_GlpyhRun(cachedGlyphRun);

            TextDrawing_GlpyhRun textDrawing = new(text, fontSize * Settings.TablatureFontScale, RR.Fonts.TablatureNote, brush);
            _glyphCache[key] = textDrawing.Text;
            return textDrawing;
        }
        else
        {
            // On a hit the cached text is wrapped, not rebuilt. The wrapper starts at a zero
            // position and gets its own place from SetLocation.
            if (_cache.TryGetValue(key, out var cachedFormattedText))
                return new TextDrawing_FormattedText(cachedFormattedText);

            TextDrawing_FormattedText textDrawing = new(text, fontSize * Settings.TablatureFontScale, brush, RR.Fonts.TablatureNote);
            _cache[key] = textDrawing.Text;
            return textDrawing;
        }
    }

    /// <summary>
    /// The dot has a radius of 2.5 scaled by the font scale, is centred on the cell, and is filled
    /// with no outline.
    /// </summary>
    private void AddGhostNote(IBrush brush, Rect cell)
    {
        var radius = 2.5 * Settings.TablatureFontScale;
        EllipseGeometry ellipseGeometry = new()
        {
            Center = cell.Center,
            RadiusX = radius,
            RadiusY = radius,
        };

        Add(ellipseGeometry, brush, null);
    }

    /// <summary>
    /// The bar is 18 wide (9 either side of the cell centre) and 1 tall, with its top 88% of the
    /// way down the cell. For example, a cell at Y 100 with height 40 gives a bar from 135.2 to
    /// 136.2.
    /// </summary>
    private void AddFingerRoll(IBrush brush, Rect cell)
    {
        var top = cell.Y + 0.88 * cell.Height;
        var left = cell.Center.X - 9;
        var right = cell.Center.X + 9;
        var rect = new Rect(new Point(left, top), new Point(right, top + 1));

        Add(new RectangleGeometry(rect), brush, null);
    }

    /// <summary>
    /// Creates the group on first use, so a note with no geometry keeps a null group and Draw skips
    /// it.
    /// </summary>
    private void Add(Geometry geometry, IBrush brush, IPen pen)
    {
        if (_drawingGroup == null) 
            _drawingGroup = new();

        _drawingGroup.Children.Add(new GeometryDrawing()
        {
            Brush = brush,
            Pen = pen,
            Geometry = geometry
        });
    }

    /// <summary>
    /// Every part is placed relative to the main text. A ghost-only drawing has no main text, and
    /// its dot is already centred, so it returns here untouched.
    /// </summary>
    private void SetLocation(Rect cell)
    {
        // All of the other objects are positioned around the main object
        if (_main == null) return;

        Point center = cell.Center;
        // Centres the main text's ink width and full line height on the cell, then moves it down
        // by 1. For example, centre (50,30), width 10 and height 20 give a top-left of (45,21).
        _main.Topleft = new(center.X - _main.BlackBoxWidth / 2, center.Y - _main.Height / 2 + 1);

        // The subscript starts one spacing right of the main text. Its ink top sits above the main
        // ink bottom by its own ink height divided by 1.3, so about 77% of it overlaps the lower
        // part of the main text.
        if (_subscript != null)
            _subscript.SetLocation(new(_main.Right + _horizontalSpacing, _main.BlackBoxBottom - _subscript.BlackBoxHeight / 1.3), useBlackBox: true);

        if (_rightExponent != null)
        {
            // Adjust position up slightly if there is a subscript.
            var adjustment = _subscript == null ? 0 : -3 * Settings.TablatureFontScale;

            // The exponent's ink top rises above the main ink top by a third of its own ink
            // height. With a subscript present it rises 3 more scaled units, which keeps the two
            // right-side texts apart.
            _rightExponent.SetLocation(new(_main.Right + _horizontalSpacing, _main.BlackBoxTop - _rightExponent.BlackBoxHeight / 3 + adjustment), useBlackBox: true);
        }

        // The grace mark's ink right edge sits one spacing left of the main text, and its ink top
        // sits 2 scaled units above the main ink top.
        if (_leftExponent != null)
            _leftExponent.SetLocation(new(_main.Left - _leftExponent.BlackBoxWidth - _horizontalSpacing, _main.BlackBoxTop - 2 * Settings.TablatureFontScale), useBlackBox: true);
    }

    private static SolidColorBrush GetNoteForegroundBrush(RenrozaColor background, bool isRightHand)
    {
        switch (background)
        {
            // Any background not listed below falls here and follows the note colour setting:
            // Black gives the black brush, and any other setting gives the right-hand or left-hand
            // brush.
            default:
                switch (Settings.TablatureNoteColor)
                {
                default:
                    if (isRightHand)
                        return RR.Brushes.RightHandBrush;
                    else
                        return RR.Brushes.LeftHandBrush;

                case NoteColorSetting.Black:
                    return RR.Brushes.NoteBlack;
                }

            // Strong backgrounds get white text. The light backgrounds below take their colours
            // from the application resources, looked up on each call.
            case RenrozaColor.Blue:
            case RenrozaColor.Black:
            case RenrozaColor.Green:
            case RenrozaColor.Orange:
            case RenrozaColor.Red:
            case RenrozaColor.Grey:
            case RenrozaColor.DarkGrey:
            case RenrozaColor.DarkBlue:
            case RenrozaColor.DarkGreen:
            case RenrozaColor.DarkRed:
                return RR.Brushes.White;

            case RenrozaColor.LightBlue:
                return (SolidColorBrush)Application.Current.FindResource("NoteForegroundBlue");

            case RenrozaColor.LightOrange:
                return (SolidColorBrush)Application.Current.FindResource("NoteForegroundOrange");

            case RenrozaColor.LightGreen:
                return (SolidColorBrush)Application.Current.FindResource("NoteForegroundGreen");

            case RenrozaColor.LightRed:
                return (SolidColorBrush)Application.Current.FindResource("NoteForegroundRed");

            case RenrozaColor.LightGrey:
                return (SolidColorBrush)Application.Current.FindResource("NoteForegroundGrey");
        }
    }

    private static SolidColorBrush GetPlaceholderForegroundBrush(RenrozaColor background)
    {
        switch (background)
        {
            // The placeholder brush covers every unlisted background, including the Dark ones.
            // Strong colours get white and light ones get black.
            default:
                return RR.Brushes.NotePlaceholder;
            case RenrozaColor.Blue:
            case RenrozaColor.Black:
            case RenrozaColor.Green:
            case RenrozaColor.Orange:
            case RenrozaColor.Red:
            case RenrozaColor.Grey:
                return RR.Brushes.White;

            case RenrozaColor.LightBlue:
            case RenrozaColor.LightOrange:
            case RenrozaColor.LightGreen:
            case RenrozaColor.LightRed:
            case RenrozaColor.LightGrey:
                return RR.Brushes.NoteBlack;
        }
    }
}

/// <summary>
/// A note text as cached: its text, its unscaled font size and its colour.
/// </summary>
public readonly record struct TextCacheKey(string Text, double FontSize, Color Color);
