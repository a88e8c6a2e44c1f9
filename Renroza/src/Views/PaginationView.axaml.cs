using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Renroza.Views;

/// <summary>
/// Page buttons of a PaginationManager. Separators carry the page number -1.
/// </summary>
public partial class PaginationView : UserControl
{
    public static readonly IValueConverter IsPage = new FuncValueConverter<int, bool>(n => n > 0);
    public static readonly IValueConverter IsSeparator = new FuncValueConverter<int, bool>(n => n <= 0);
    public static readonly IValueConverter SelectedWeight = new FuncValueConverter<bool, FontWeight>(s => s ? FontWeight.Bold : FontWeight.Normal);

    public PaginationView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
