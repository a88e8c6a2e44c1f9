using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Renroza.Views;

/// <summary>
/// A row of a file list (a LocalFileViewModel, or a DeletedItemViewModel in the trash with the
/// "trash" class). Its styles (LocalFileView.axaml) bind IsSelected and Highlight to the item and
/// colour the row from them; SecondaryForeground colours the secondary texts.
/// </summary>
public partial class LocalFileView : TemplatedControl
{
    public static readonly StyledProperty<bool> IsSelectedProperty =
        AvaloniaProperty.Register<LocalFileView, bool>(nameof(IsSelected));

    public static readonly StyledProperty<bool> HighlightProperty =
        AvaloniaProperty.Register<LocalFileView, bool>(nameof(Highlight));

    public static readonly StyledProperty<IBrush?> SecondaryForegroundProperty =
        AvaloniaProperty.Register<LocalFileView, IBrush?>(nameof(SecondaryForeground));

    public bool IsSelected
    {
        get => GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public bool Highlight
    {
        get => GetValue(HighlightProperty);
        set => SetValue(HighlightProperty, value);
    }

    public IBrush? SecondaryForeground
    {
        get => GetValue(SecondaryForegroundProperty);
        set => SetValue(SecondaryForegroundProperty, value);
    }
}

/// <summary>The compact file row of LocalFileView.axaml.</summary>
public class LocalFileViewMin : LocalFileView
{
}

public static class NameScopeRegistration
{
    /// <summary>Registers the element under its Name in the scope and returns it.</summary>
    public static T RegisterInNameScope<T>(this T element, INameScope scope) where T : StyledElement
    {
        scope.Register(element.Name!, element);
        return element;
    }
}
