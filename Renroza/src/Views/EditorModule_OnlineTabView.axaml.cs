/*
 * Code-behind whose constructor loads the XAML markup that defines this editor module view.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class EditorModule_OnlineTabView : UserControl
{
    public EditorModule_OnlineTabView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
