using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// One note of a handpan drawing; a click plays it through the note's host unless PlayOnClick is
/// off (the editable note opens its list instead).
/// </summary>
public partial class HandpanNoteView : UserControl
{
    public static readonly StyledProperty<bool> PlayOnClickProperty =
        AvaloniaProperty.Register<HandpanNoteView, bool>(nameof(PlayOnClick), true);

    public bool PlayOnClick
    {
        get => GetValue(PlayOnClickProperty);
        set => SetValue(PlayOnClickProperty, value);
    }

    public HandpanNoteView()
    {
        AvaloniaXamlLoader.Load(this);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (PlayOnClick && DataContext is HandpanNoteViewModel note)
        {
            note.PlayNote();
        }
    }
}
