using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The fill colours of the editor; the colour of the selected note is framed.
/// </summary>
public partial class CellColorPicker : UserControl
{
    public static readonly IValueConverter CurrentToThickness =
        new FuncValueConverter<bool, Thickness>(isCurrent => isCurrent ? new Thickness(2) : new Thickness(0));

    public CellColorPicker()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
