using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// Asks for the scale of a handpan uploaded to the catalogue.
/// </summary>
public partial class UploadHandpanFormView : UserControl
{
    public UploadHandpanFormView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
