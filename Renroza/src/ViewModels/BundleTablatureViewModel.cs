/*
 * Represents a tablature leaf in the bundle tree, holding its tablature, an identifier, a
 * completion flag and an optional link. BuildMenu fills the context menu with commands that call
 * back into the bundle manager, passing this item as the parameter. Manager must therefore be set
 * before BuildMenu is called with editing allowed. VisitLinkCommand is rebuilt from Link only by
 * BuildMenu and UpdateLinkState, not by the Link setter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.ViewModels;

namespace Renroza.ViewModels;

public class BundleTablatureViewModel : BundleItemViewModel
{
    private MenuItemViewModel _editLinkItem;
    private MenuItemViewModel _visitLinkItem;
    private string _link;

    private bool _isCompleted;

    private bool _isCurrentTablature;

    private ObservableCollection<MenuItemViewModel> _menu = new();
    /// <summary>
    /// The loading constructor takes this identifier as given, while the manager constructor
    /// generates a fresh GUID string.
    /// </summary>
    public string Id;
    public TablatureViewModel Tablature;


    public string Link
    {
        get => _link;
        set
        {
            if (string.Equals(_link, value, StringComparison.Ordinal)) return;
            _link = value;
            OnPropertyChanged();
        }
    }

    public bool IsCompleted
    {
        get => _isCompleted;
        set
        {
            if (_isCompleted == value) return;
            _isCompleted = value;
            OnPropertyChanged();
        }
    }

    public bool IsCurrentTablature
    {
        get => _isCurrentTablature;
        set
        {
            if (_isCurrentTablature == value) return;
            _isCurrentTablature = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<MenuItemViewModel> Menu
    {
        get => _menu;
        set
        {
            if (Equals(_menu, value)) return;
            _menu = value;
            OnPropertyChanged();
        }
    }

    private ICommand _visitLinkCommand;

    public ICommand VisitLinkCommand
    {
        get => _visitLinkCommand;
        set
        {
            if (Equals(_visitLinkCommand, value)) return;
            _visitLinkCommand = value;
            OnPropertyChanged();
        }
    }

    public BundleTablatureViewModel(string name)
    {
        ItemType = BundleItemType.Tablature;
        InitName(name, OnRenamed);
    }


    /// <summary>
    /// Chains to the name constructor for the item type and rename hookup, then stores the values
    /// passed in. It does not assign Manager.
    /// </summary>
    public BundleTablatureViewModel(string name, TablatureViewModel tablature, BundleItemViewModel parent, string id,
        bool isCompleted = false,
        string link = "")
        : this(name)
    {
        Tablature = tablature;
        Parent = parent;
        IsCompleted = isCompleted;
        Link = link;
        Id = id;
    }


    public BundleTablatureViewModel(string name, TablatureViewModel tablature, BundleItemViewModel parent,
        EditorModule_BundleManager manager)
        : this(name)
    {
        Tablature = tablature;
        Parent = parent;
        Manager = manager;
        Id = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Clears the menu first, so repeated calls do not pile up entries. With canEdit false the menu
    /// stays empty. With canEdit true it holds, in order, rename, duplicate, save-as, a separator
    /// and delete.
    /// </summary>
    public void BuildMenu(bool canEdit)
    {
        Menu.Clear();
        VisitLinkCommand = new UriCommand(Link);

        if (canEdit)
        {
            Menu.Add(new MenuItemViewModel
                { Header = Common.Rename, Command = RenameCommand });
            Menu.Add(new MenuItemViewModel
                { Header = Common.Duplicate, Command = Manager.DuplicateCommand, CommandParameter = this });
            Menu.Add(new MenuItemViewModel
                { Header = Editor.Bundle_Opion_SaveAs, Command = Manager.SaveAsCommand, CommandParameter = this });
            Menu.Add(MenuItemViewModel.Separator);
            Menu.Add(new MenuItemViewModel
                { Header = Common.Delete, Command = Manager.DeleteItemCommand, CommandParameter = this });
        }
    }

    /// <summary>
    /// Call this after changing Link, because the Link setter only raises a notification and leaves
    /// the old command in place.
    /// </summary>
    public void UpdateLinkState()
    {
        VisitLinkCommand = new UriCommand(Link);
        if (_editLinkItem != null)
            _editLinkItem.Header = string.IsNullOrEmpty(Link)
                ? Editor.Bundle_Option_AddLink
                : Editor.Bundle_Option_EditLink;
        if (_visitLinkItem != null) _visitLinkItem.IsEnabled = !string.IsNullOrEmpty(Link);
    }
}
