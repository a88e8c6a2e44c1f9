using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

/// <summary>
/// The sync conflict dialog: each conflict is resolved on its own.
/// </summary>
public partial class ResolveConflictView : UserControl
{
    public ResolveConflictView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
