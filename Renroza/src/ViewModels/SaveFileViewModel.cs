/*
 * Drives a dialog that lists files as SaveItem rows, each with its own Save checkbox, plus a
 * SaveAll checkbox kept in sync in both directions. InitItems links them: a row change recomputes
 * SaveAll as "every row selected", and a SaveAll change copies its value into every row. Two guard
 * flags stop each direction from retriggering the other.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renroza.ViewModels;

public class SaveFileViewModel : BaseViewModel, IDialogContent
{
    private bool _ignoreSaveAllCallback;
    private bool _ignoreItemCallback;
    private bool _saveAll;
    private List<SaveItem> _items;
    private string _text;

    public bool SaveAll
    {
        get => _saveAll;
        set
        {
            if (_saveAll == value)
            {
                return;
            }

            _saveAll = value;
            OnPropertyChanged();
        }
    }
    public List<SaveItem> Items
    {
        get => _items;
        set
        {
            if (Equals(_items, value))
            {
                return;
            }

            _items = value;
            OnPropertyChanged();
        }
    }
    public string Text
    {
        get => _text;
        set
        {
            if (!string.Equals(_text, value, global::System.StringComparison.Ordinal))
            {
                _text = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// This constructor leaves Items null, so a subclass must assign Items and call InitItems
    /// itself.
    /// </summary>
    public SaveFileViewModel()
    {

    }

    public SaveFileViewModel(List<SaveItem> items, string text)
    {
        Text = text;
        Items = items;
        InitItems();
    }

    protected void InitItems()
    {
        // SaveAll and each row's Save are set to true before their handlers are attached, so this
        // initial state triggers no sync.
        SaveAll = true;
        foreach (var item in Items)
        {
            item.Save = true;
            item.PropertyChanged += (object? s, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(SaveItem.Save))
                {
                    if (_ignoreItemCallback)
                        return;

                    // Without this flag, SaveAllChanged would copy the new value into every row.
                    // For example, with three checked rows, unchecking one sets SaveAll false,
                    // which would then uncheck the other two.
                    _ignoreSaveAllCallback = true;
                    SaveAll = Items.All(item => item.Save);
                    _ignoreSaveAllCallback = false;
                }
            };
        }

        AddValueChangedHandler(nameof(SaveAll), SaveAllChanged);
    }

    private void SaveAllChanged()
    {
        if (_ignoreSaveAllCallback)
            return;

        // Blocks the row handlers while copying. For example, when SaveAll is set true over two
        // unchecked rows, the first row's change would otherwise recompute SaveAll as false,
        // because the second row is still unchecked, and revert it mid-loop.
        _ignoreItemCallback = true;
        foreach (var item in Items)
        {
            item.Save = SaveAll;
        }
        _ignoreItemCallback = false;
    }
}

/// <summary>
/// One dialog row: a file identified by OpenFileId, with a display name, scale label, icon name and
/// the Save flag that InitItems watches.
/// </summary>
public class SaveItem : BaseViewModel
{
    private string _openFileId;
    private string _name;
    private bool _save;
    private string _scale;
    private string _icon;

    public string OpenFileId
    {
        get => _openFileId;
        set
        {
            if (!string.Equals(_openFileId, value, global::System.StringComparison.Ordinal))
            {
                _openFileId = value;
                OnPropertyChanged();
            }
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (!string.Equals(_name, value, global::System.StringComparison.Ordinal))
            {
                _name = value;
                OnPropertyChanged();
            }
        }
    }

    public bool Save
    {
        get => _save;
        set
        {
            if (_save == value)
            {
                return;
            }

            _save = value;
            OnPropertyChanged();
        }
    }

    public string Scale
    {
        get => _scale;
        set
        {
            if (!string.Equals(_scale, value, global::System.StringComparison.Ordinal))
            {
                _scale = value;
                OnPropertyChanged();
            }
        }
    }

    public string Icon
    {
        get => _icon;
        set
        {
            if (!string.Equals(_icon, value, global::System.StringComparison.Ordinal))
            {
                _icon = value;
                OnPropertyChanged();
            }
        }
    }
}
