using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class UploadCourseView : UserControl
{
    public UploadCourseView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
