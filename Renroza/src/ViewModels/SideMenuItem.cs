/*
 * Holds the bindable state of one side menu entry: a fixed ESideMenuItem key plus a label, icon,
 * counter, selection flag and editor reference, each raising a change notification only when its
 * value actually differs.
 */
using System;

namespace Renroza.ViewModels;

public class SideMenuItem : BaseViewModel
{
    /// <summary>
    /// Plain field set once by the constructor; unlike the properties below, changing it raises no
    /// notification.
    /// </summary>
    public ESideMenuItem Item;

    public TablatureEditorViewModel Editor
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string DisplayName
    {
        get;
        set
        {
            if (String.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string Icon
    {
        get;
        set
        {
            if (String.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public int Count
    {
        get;
        set
        {
            // Starts at zero until set; the equality check keeps repeated assignments of the same
            // count from refreshing bound views.
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelected
    {
        get;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public SideMenuItem(ESideMenuItem item, string displayName, string icon, TablatureEditorViewModel editor)
    {
        Item = item;
        DisplayName = displayName;
        Icon = icon;
        Editor = editor;
    }
}
