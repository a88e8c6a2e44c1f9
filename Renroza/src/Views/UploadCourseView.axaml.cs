using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

public partial class UploadCourseView : UserControl
{
    /// <summary>
    /// Used from the markup: a null file shows as empty text instead of null.
    /// </summary>
    public static readonly IValueConverter FileName = new FuncValueConverter<LocalFileViewModel?, string>(file => file?.Name ?? "");

    public UploadCourseView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
