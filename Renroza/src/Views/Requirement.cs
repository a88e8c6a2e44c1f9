/*
 * A check box that swaps the text of its template's "PART_Icon" block between "check" and "times"
 * whenever IsChecked changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace Renroza.Views;

public class Requirement : CheckBox
{
    private TextBlock _icon;

    static Requirement ()
    {
        IsCheckedProperty.Changed.AddClassHandler<Requirement> ((s, e) => s.CheckedChanged (e));
    }

    void CheckedChanged (AvaloniaPropertyChangedEventArgs e)
    {
        // Changes arriving before the template is applied find no icon and are skipped; a null or
        // false value shows "times".
        if (_icon != null)
            if (e.NewValue != null && (bool)e.NewValue)
                _icon.Text = "check";
            else
                _icon.Text = "times";
    }

    protected override void OnApplyTemplate (TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate (e);

        _icon = e.NameScope.Get<TextBlock> ("PART_Icon");
    }
}
