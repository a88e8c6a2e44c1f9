using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class HandpanEditorDebugToolsView : UserControl
{
    public HandpanEditorDebugToolsView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
