/*
 * Holds a measured text and places it by its ink box rather than its layout box. Topleft is the
 * layout origin used for drawing, and the ink box is found by adding TopOverhang, so the edge
 * properties and SetLocation all convert between the two. The factories build only the
 * FormattedText subclass, and the tablature note drawing wraps its cached texts in that subclass
 * and positions them through SetLocation.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.Views;

namespace Renroza.Views.Tablature.SceneGraph;

public abstract class TextDrawing
{
    private const bool _useGlyphRun = false;

    public Point Topleft { get; set; }

    public Rect BlackBoxBounds { get; private set; }

    public double Left => Topleft.X;
    public double Right => Topleft.X + BlackBoxWidth;
    /// <summary>
    /// The ink top is the layout top plus TopOverhang. Right adds the measured width to Left.
    /// </summary>
    public double BlackBoxTop => Topleft.Y + TopOverhang;
    public double BlackBoxBottom => Topleft.Y + TopOverhang + BlackBoxHeight;
    public abstract double BlackBoxHeight { get; }
    public abstract double Height { get; }
    public abstract double Baseline { get; }
    public abstract double BlackBoxWidth { get; }

    /// <summary>
    /// The distance from the layout top down to the ink top. Each anchor subtracts it to turn an
    /// ink-box y into a layout y.
    /// </summary>
    protected abstract double TopOverhang { get; }
    protected abstract double BottomOverhang { get; }

    /// <summary>
    /// Moves the text so that the chosen anchor point of its ink box lands on blackBoxOrigin, then
    /// stores that ink box. For example, with Anchor.Bottom, origin (50,40), width 10, ink height
    /// 12 and top overhang 6 give a top-left of (45,22), with ink from 28 to 40.
    /// </summary>
    public void SetLocation(Point blackBoxOrigin, Anchor anchor =  Anchor.TopLeft, bool useBlackBox = false)
    {
        if (useBlackBox)
        {
            // Horizontally, left anchors keep x, centred anchors subtract half the width, and
            // right anchors subtract the full width. Vertically the same is done with the ink
            // height, and then subtracting TopOverhang moves the ink top to the layout top.
            switch (anchor)
            {
                case Anchor.Center:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
                case Anchor.TopLeft:
                    Topleft = new(blackBoxOrigin.X , blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.Top:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.TopRight:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.Right:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
                case Anchor.BottomRight:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.Bottom:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.BottomLeft:
                    Topleft = new(blackBoxOrigin.X, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.Left:
                    Topleft = new(blackBoxOrigin.X, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
            }
        }
        else
        {
            switch (anchor)
            {
                case Anchor.Center:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
                case Anchor.TopLeft:
                    Topleft = new(blackBoxOrigin.X, blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.Top:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.TopRight:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - TopOverhang);
                    break;
                case Anchor.Right:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
                case Anchor.BottomRight:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.Bottom:
                    Topleft = new(blackBoxOrigin.X - BlackBoxWidth / 2, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.BottomLeft:
                    Topleft = new(blackBoxOrigin.X, blackBoxOrigin.Y - BlackBoxHeight - TopOverhang);
                    break;
                case Anchor.Left:
                    Topleft = new(blackBoxOrigin.X, blackBoxOrigin.Y - BlackBoxHeight / 2 - TopOverhang);
                    break;
            }
        }
        // These bounds are stored from the computed top-left, so they match the ink box for every
        // anchor.
        BlackBoxBounds = new Rect(Topleft.X, Topleft.Y + TopOverhang, BlackBoxWidth, BlackBoxHeight);
    }

    public abstract void Draw(DrawingContext context);

    /// <summary>
    /// Always builds the FormattedText kind. A null typeface falls back to the default font in that
    /// constructor.
    /// </summary>
    public static TextDrawing New(string text, double fontSize, IBrush brush, Typeface? typeface = null)
    {
        return new TextDrawing_FormattedText(text, fontSize, brush, typeface);
    }

    /// <summary>
    /// Places the new text at once, so origin is where the anchor point of its ink box goes.
    /// </summary>
    public static TextDrawing New(string text, double fontSize, IBrush brush, Point origin, Anchor anchor = Anchor.TopLeft, Typeface? typeface = null)
    {
        var textDrawing = New(text, fontSize, brush, typeface);
        textDrawing.SetLocation(origin, anchor);
        return textDrawing;
    }
}

/// <summary>
/// Wraps an Avalonia FormattedText. The Text field may be shared with the tablature cache, so
/// several wrappers can draw the same object at different places.
/// </summary>
public class TextDrawing_FormattedText : TextDrawing
{
    public FormattedText Text;

    public override double Height => Text.Height;
    public override double Baseline => Text.Baseline;
    public override double BlackBoxHeight => Text.Extent;
    public override double BlackBoxWidth => Text.Width;

    /// <summary>
    /// The ink bottom lies Height plus OverhangAfter below the layout top, and the ink top lies
    /// Extent above that. For example, Height 22, Extent 12 and OverhangAfter -4 give ink from 6 to
    /// 18.
    /// </summary>
    protected override double TopOverhang => Text.Height - Text.Extent + Text.OverhangAfter;
    protected override double BottomOverhang => -Text.OverhangAfter;

    public TextDrawing_FormattedText(FormattedText formattedText) 
    { 
        Text = formattedText;
    }

    /// <summary>
    /// Builds left-to-right text in the current culture.
    /// </summary>
    public TextDrawing_FormattedText(string text, double fontSize, IBrush brush, Typeface? typeface = null)
    {
        Text = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface ?? RR.Fonts.Default, fontSize, brush);
    }

    /// <summary>
    /// Draws at the layout top-left, not the ink top-left.
    /// </summary>
    public override void Draw(DrawingContext context)
    {
        context.DrawText(Text, Topleft);
    }
}
public class TextDrawing_GlpyhRun : TextDrawing
{
    public GlyphRunDrawing Text;

    public override double Height => 0;
    public override double Baseline => 0;
    public override double BlackBoxHeight => 0;
    public override double BlackBoxWidth => 0;

    protected override double TopOverhang => 0;
    protected override double BottomOverhang => 0;

    public TextDrawing_GlpyhRun(string text, double fontSize, Typeface typeface, IBrush brush) 
    {
    }
    public TextDrawing_GlpyhRun(GlyphRunDrawing glyphRun)
    {
        Text = glyphRun;
    }

    public override void Draw(DrawingContext context)
    {
    }
}
