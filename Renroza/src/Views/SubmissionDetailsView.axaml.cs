using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class SubmissionDetailsView : UserControl
{
    public SubmissionDetailsView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
