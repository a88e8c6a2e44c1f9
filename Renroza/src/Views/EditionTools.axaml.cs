using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The editing tools of the editor toolbar: beat subdivisions, effects, percussive sounds and
/// nuance.
/// </summary>
public partial class EditionTools : UserControl
{
    public EditionTools()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
