using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class TablatureEditorView : UserControl
{
    public TablatureEditorView()
    {
        AvaloniaXamlLoader.Load(this);

        var renderer = this.FindControl<TablatureRenderer>("Renderer")!;
        this.FindControl<Button>("ResumeAutoScrollButton")!.Click += (_, _) => renderer.IsAutoScrollEnabled = true;
    }
}
