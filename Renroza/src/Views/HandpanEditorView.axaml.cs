using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The handpan editor dialog. The dialog shows no buttons of its own: Save closes it with true once
/// the editor has no error, Cancel closes it with false.
/// </summary>
public partial class HandpanEditorView : UserControl
{
    /// <summary>
    /// Labels already given to a note are shown in bold.
    /// </summary>
    public static readonly IValueConverter UsedLabelWeight =
        new FuncValueConverter<bool, FontWeight>(used => used ? FontWeight.Bold : FontWeight.Normal);

    public HandpanEditorView()
    {
        AvaloniaXamlLoader.Load(this);

        this.FindControl<Button>("SaveButton")!.Click += (_, _) =>
        {
            if (DataContext is HandpanEditorViewModel editor && editor.HasError())
            {
                return;
            }

            (TopLevel.GetTopLevel(this) as Window)?.Close(true);
        };
        this.FindControl<Button>("CancelButton")!.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(false);
    }
}
