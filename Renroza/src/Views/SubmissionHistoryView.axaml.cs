using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Renroza.Views;

public partial class SubmissionHistoryView : UserControl
{
    public SubmissionHistoryView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
