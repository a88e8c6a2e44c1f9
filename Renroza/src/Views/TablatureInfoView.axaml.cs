using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class TablatureInfoView : UserControl
{
    public TablatureInfoView()
    {
        // Builds this control's content from its .axaml markup; without it the view stays empty.
        AvaloniaXamlLoader.Load(this);
    }
}
