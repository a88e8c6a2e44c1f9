/*
 * Adds to the combo box one styled property, InnerLeftContent, which holds any object; nothing in
 * this class reads it.
 */
using Avalonia;
using Avalonia.Controls;

namespace Renroza.Views;

public class NotepanComboBox : ComboBox
{
    public static readonly StyledProperty<object> InnerLeftContentProperty = AvaloniaProperty.Register<NotepanComboBox, object>("InnerLeftContent");

    public object InnerLeftContent
    {
        get { return GetValue(InnerLeftContentProperty); }
        set { SetValue(InnerLeftContentProperty, value); }
    }
}
