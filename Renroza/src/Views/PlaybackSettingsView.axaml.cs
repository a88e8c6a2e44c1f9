using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class PlaybackSettingsView : UserControl
{
    public PlaybackSettingsView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
