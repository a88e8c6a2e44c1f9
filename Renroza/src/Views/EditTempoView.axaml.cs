/*
 * Code-behind whose constructor loads the XAML markup that defines this view.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class EditTempoView : UserControl
{
    public EditTempoView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
