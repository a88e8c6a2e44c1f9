/*
 * A templated form label with a label text, optional and mandatory flags and an info string, all
 * plain styled properties for its template to bind; there is no logic here, and nothing stops both
 * flags being true at once.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace Renroza.Views;
public class FormLabel : TemplatedControl
{
    public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<FormLabel, string?>(nameof(Label));

    public string? Label
    {
        get { return GetValue(LabelProperty); }
        set { SetValue(LabelProperty, value); }
    }

    /// <summary>
    /// Both flags default to false and are independent of each other.
    /// </summary>
    public static readonly StyledProperty<bool> IsOptionalProperty = AvaloniaProperty.Register<FormLabel, bool>(nameof(IsOptional));

    public bool IsOptional
    {
        get { return GetValue(IsOptionalProperty); }
        set { SetValue(IsOptionalProperty, value); }
    }

    public static readonly StyledProperty<bool> IsMandatoryProperty = AvaloniaProperty.Register<FormLabel, bool>(nameof(IsMandatory));

    public bool IsMandatory
    {
        get { return GetValue(IsMandatoryProperty); }
        set { SetValue(IsMandatoryProperty, value); }
    }

    public static readonly StyledProperty<string?> InfoProperty = AvaloniaProperty.Register<FormLabel, string?>(nameof(Info));

    public string? Info
    {
        get { return GetValue(InfoProperty); }
        set { SetValue(InfoProperty, value); }
    }
}
