using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Renroza.Core;

namespace Renroza.Views;

/// <summary>
/// Converters of the editor's toolbar and colour picker.
/// </summary>
public static class EditorConverters
{
    /// <summary>
    /// A fill colour to the brush of the note backgrounds; no fill gives a white swatch.
    /// </summary>
    public static readonly IValueConverter NoteFillColorToBrush = new FuncValueConverter<RenrozaColor, IBrush?>(color => color switch
    {
        RenrozaColor.None => Brushes.White,
        RenrozaColor.Black => Brushes.Black,
        _ => Application.Current?.FindResource("NoteBackground" + color) as IBrush,
    });

    /// <summary>
    /// Only the swatch of "no fill" gets a border, so it shows on a white background.
    /// </summary>
    public static readonly IValueConverter NoteFillColorToThickness = new FuncValueConverter<RenrozaColor, Thickness>(color =>
        color == RenrozaColor.None ? new Thickness(1) : new Thickness(0));
}
