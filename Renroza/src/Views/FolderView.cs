using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Renroza.Views;

/// <summary>
/// A folder (a FolderViewModel) shown by its header: icon, editable name, pin, tab count and the
/// folder actions. Its template is the compiled folder header; ForegroundLight colours the count.
/// </summary>
public partial class FolderView : TemplatedControl
{
    public static readonly StyledProperty<IBrush?> ForegroundLightProperty =
        AvaloniaProperty.Register<FolderView, IBrush?>(nameof(ForegroundLight));

    public IBrush? ForegroundLight
    {
        get => GetValue(ForegroundLightProperty);
        set => SetValue(ForegroundLightProperty, value);
    }
}
