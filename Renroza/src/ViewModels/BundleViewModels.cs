/*
 * View models for collections: dialog contents for a collection's author and name, for a link that
 * must be an absolute http or https address, and for picking a place inside a collection, plus the
 * abstract tree node that collections and their entries are built from. Every property setter
 * skips equal values and raises a change notification only for a real change. Tree nodes hold a
 * parent link and an observable child list, and selection and expansion spread through them. Tree
 * queries build on ForEachItem, which visits children before their parent, and on FirstTablature
 * and LastTablature; the previous and next lookups climb through parents and search the siblings
 * on either side.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Renroza.Core;
using Renroza.Localization;
using ReactiveUI;

namespace Renroza.ViewModels;

/// <summary>
/// Dialog content holding a collection's author and name, with no validation of its own.
/// </summary>
public class BundleInfoViewModel : BaseViewModel, IDialogContent
{
    private string? Author_backing;
    private string? Name_backing;

    public string? Author
    {
        get => Author_backing;
        set
        {
            // Ordinal comparison makes a change in letter case count as a change; assigning an
            // equal string raises no notification.
            if (string.Equals(Author_backing, value, StringComparison.Ordinal)) return;
            Author_backing = value;
            OnPropertyChanged(nameof(Author));
        }
    }

    public string? Name
    {
        get => Name_backing;
        set
        {
            if (string.Equals(Name_backing, value, StringComparison.Ordinal)) return;
            Name_backing = value;
            OnPropertyChanged(nameof(Name));
        }
    }
}


/// <summary>
/// Dialog content for adding a link, validated only when HasError is called, not when Link is set.
/// </summary>
public class BundleLinkDialogViewModel : ErrorBaseViewModel, IDialogContent
{
    /// <summary>
    /// The title starts as the localized add-link caption and can be replaced through the Title
    /// setter.
    /// </summary>
    string Title_backing = Renroza.Localization.Editor.Bundle_Option_AddLink;
    string? Link_backing;

    public string? Link
    {
        get => Link_backing;
        set
        {
            if (string.Equals(Link_backing, value, StringComparison.Ordinal)) return;
            Link_backing = value;
            OnPropertyChanged("Link");
        }
    }

    public string? Title
    {
        get => Title_backing;
        set
        {
            if (string.Equals(Title_backing, value, StringComparison.Ordinal)) return;
            Title_backing = value;
            OnPropertyChanged("Title");
        }
    }

    public bool HasError()
    {
        // Errors from earlier checks are cleared first, so only the current link is reported. An
        // empty link is accepted.
        ClearAllErrors();
        if (!string.IsNullOrEmpty(Link))
        {
            // Only absolute http or https addresses pass; relative links and other schemes are
            // flagged.
            if (!Uri.TryCreate(Link, UriKind.Absolute, out Uri? uriResult)
                || uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps)
            {
                AddError(nameof(Link), Renroza.Localization.Editor.Bundle_Link_Error);
            }
        }
        // HasErrors comes from the base class and, after the clear above, is true only when the
        // link check added an error.
        return HasErrors;
    }


}


/// <summary>
/// Node in the collection tree. Parent and Items must be kept in step, which AddChild and
/// RemoveFromParent do.
/// </summary>
public abstract class BundleItemViewModel : EditableNameViewModel
{
    /// <summary>
    /// Starts as an empty collection, but the Items setter can replace it, including with null,
    /// which is why the tree walks below check for null.
    /// </summary>
    ObservableCollection<BundleItemViewModel> Items_backing = new();
    BundleItemViewModel? Parent_backing;
    /// <summary>
    /// When set, it turns off the selection spreading in OnIsSelectedChanged, and OnRenamed uses it
    /// to mark the editor dirty.
    /// </summary>
    EditorModule_BundleManager? Manager_backing;
    BundleItemType ItemType_backing;
    DragDropEffect DragDropEffect_backing;
    bool IsExpanded_backing = false;
    bool IsSelected_backing = false;

    protected BundleItemViewModel()
    {
    }
    
    public BundleItemViewModel? Parent
    {
        get => Parent_backing;
        set
        {
            if (Equals(Parent_backing, value)) return;
            Parent_backing = value;
            OnPropertyChanged(nameof(Parent));
        }
    }

    public EditorModule_BundleManager? Manager
    {
        get => Manager_backing;
        set
        {
            if (Equals(Manager_backing, value)) return;
            Manager_backing = value;
            OnPropertyChanged(nameof(Manager));
        }
    }

    public BundleItemType ItemType
    {
        get => ItemType_backing;
        set
        {
            if (ItemType_backing == value) return;
            ItemType_backing = value;
            OnPropertyChanged(nameof(ItemType));
        }
    }

    public ObservableCollection<BundleItemViewModel> Items
    {
        get => Items_backing;
        set
        {
            // Replacing the whole collection does not reset the Parent of the old or new children;
            // only AddChild and RemoveFromParent do that.
            if (Equals(Items_backing, value)) return;
            Items_backing = value;
            OnPropertyChanged(nameof(Items));
        }
    }

    public DragDropEffect DragDropEffect
    {
        get => DragDropEffect_backing;
        set
        {
            if (DragDropEffect_backing == value) return;
            DragDropEffect_backing = value;
            OnPropertyChanged(nameof(DragDropEffect));
        }
    }

    public bool IsExpanded
    {
        get => IsExpanded_backing;
        set
        {
            if (IsExpanded_backing == value) return;
            IsExpanded_backing = value;
            OnPropertyChanged(nameof(IsExpanded));
        }
    }

    public bool IsSelected
    {
        get => IsSelected_backing;
        set
        {
            if (IsSelected_backing == value) return;
            IsSelected_backing = value;
            // The spread to descendants runs before this item's own notification, so descendants
            // report their change first; re-visited descendants hit the equality check above and
            // do nothing.
            OnIsSelectedChanged();
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    void OnIsSelectedChanged()
    {
        // Selection spreads to all descendants, and selecting expands the node, but only for items
        // that have no Manager set.
        if (Manager == null)
        {
            if (IsSelected)
            {
                IsExpanded = true;
            }

            // Descendants are visited depth-first with children before their parent; includeSelf
            // false leaves this item out of the action.
            ForEachItem(item => item.IsSelected = IsSelected, false);
        }
    }

    /// <summary>
    /// Compares against every ancestor, not only the direct parent; the walk starts at Parent, so
    /// an item is never its own child.
    /// </summary>
    public bool IsChildOf(BundleItemViewModel item)
    {
        BundleItemViewModel? tmp = Parent;
        while (tmp != null)
        {
            if (item == tmp)
            {
                return true;
            }

            tmp = tmp.Parent;
        }
        return false;
    }
    
    /// <summary>
    /// Post-order walk: for a root with children A (holding A1) and B, includeSelf true gives A1,
    /// A, B, root; descendants are always included.
    /// </summary>
    public void ForEachItem(Action<BundleItemViewModel> action, bool includeSelf)
    {
        if (Items != null)
        {
            foreach (BundleItemViewModel item in Items)
            {
                item.ForEachItem(action, true);
            }
        }

        if (includeSelf)
            action(this);
    }

    /// <summary>
    /// Includes this item itself, so calling it on a tablature runs the action once on that
    /// tablature.
    /// </summary>
    public void ForEachTablature(Action<BundleTablatureViewModel> action)
    {
        ForEachItem(item =>
        {
            if (item is BundleTablatureViewModel tablature)
                action(tablature);
        }, true);
    }

    /// <summary>
    /// Depth-first search in tree order; a tablature that fails the condition has no children to
    /// search, so null is returned for it.
    /// </summary>
    public BundleTablatureViewModel? FirstTablature(Predicate<BundleTablatureViewModel>? matchCondition = null)
    {
        if (this is BundleTablatureViewModel tablature)
        {
            if (matchCondition == null || matchCondition(tablature))
                return tablature;
        }
        else if (Items != null)
        {
            foreach (BundleItemViewModel item in Items)
            {
                BundleTablatureViewModel? t = item.FirstTablature(matchCondition);
                if (t != null)
                    return t;
            }
        }

        return null;
    }

    /// <summary>
    /// Mirror of FirstTablature, searching children from last to first, so it returns the latest
    /// matching tablature in tree order.
    /// </summary>
    public BundleTablatureViewModel? LastTablature(Predicate<BundleTablatureViewModel>? matchCondition = null)
    {
        if (this is BundleTablatureViewModel tablature)
        {
            if (matchCondition == null || matchCondition(tablature))
                return tablature;
        }
        else if (Items != null)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                BundleTablatureViewModel? t = Items[i].LastTablature(matchCondition);
                if (t != null)
                    return t;
            }
        }

        return null;
    }

    /// <summary>
    /// This item itself is never tested; the nearest matching ancestor is returned, or null if none
    /// matches.
    /// </summary>
    public BundleItemViewModel? FirstParent(Predicate<BundleItemViewModel> matchCondition)
    {
        BundleItemViewModel? tmp = Parent;
        while (tmp != null)
        {
            if (matchCondition(tmp))
                return tmp;

            tmp = tmp.Parent;
        }
        return null;
    }

    /// <summary>
    /// Walks up the tree, checking the earlier siblings at each level from nearest to farthest, and
    /// returns the last matching tablature inside them.
    /// </summary>
    public BundleTablatureViewModel? TryFindPreviousTablature(Predicate<BundleTablatureViewModel>? matchCondition = null)
    {
        BundleItemViewModel item = this;
        BundleItemViewModel? parent = item.Parent;
        while (parent != null)
        {
            // If item is not in its parent's list, IndexOf returns -1, the loop starts at -2 and
            // this level is skipped.
            for (int i = parent.Items.IndexOf(item) - 1; i >= 0; i--)
            {
                BundleTablatureViewModel? prevTablature = parent.Items[i].LastTablature(matchCondition);
                if (prevTablature != null)
                    return prevTablature;
            }

            item = parent;
            parent = item.Parent;
        }

        return null;
    }
    
    /// <summary>
    /// Mirror of TryFindPreviousTablature: checks later siblings at each level and returns the
    /// first matching tablature.
    /// </summary>
    public BundleTablatureViewModel? TryFindNextTablature(Predicate<BundleTablatureViewModel>? matchCondition = null)
    {
        BundleItemViewModel item = this;
        BundleItemViewModel? parent = item.Parent;
        while (parent != null)
        {
            for (int i = parent.Items.IndexOf(item) + 1; i < parent.Items.Count; i++)
            {
                BundleTablatureViewModel? nextTablature = parent.Items[i].FirstTablature(matchCondition);
                if (nextTablature != null)
                    return nextTablature;
            }

            item = parent;
            parent = item.Parent;
        }

        return null;
    }
    
    /// <summary>
    /// Follows last children only while a node is expanded; Last throws if this item has no
    /// children.
    /// </summary>
    public BundleItemViewModel GetLastVisibleItem()
    {
        BundleItemViewModel item = Items.Last();
        // The property pattern also stops on a null child list; a collapsed node is returned even
        // if it has children, because they are hidden.
        while (item.IsExpanded && item.Items is { Count: > 0 })
        {
            item = item.Items.Last();
        }
        return item;
    }

    /// <summary>
    /// Counts this item too when it is a tablature, so a lone tablature gives 1.
    /// </summary>
    public int TablaturesCount()
    {
        int count = 0;

        ForEachTablature(tab => count++);

        return count;
    }

    /// <summary>
    /// Returns an already completed task; without a Manager nothing is marked.
    /// </summary>
    protected Task OnRenamed()
    {
        Manager?.Editor.MarkDirty();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Expands every ancestor but not this item, so the item becomes visible in the tree while its
    /// own children stay as they were.
    /// </summary>
    public void ExpandPath()
    {
        BundleItemViewModel? tmp = Parent;
        while (tmp != null)
        {
            tmp.IsExpanded = true;
            tmp = tmp.Parent;
        }
    }

    /// <summary>
    /// Does nothing for a root item; the item keeps its own children, so the whole subtree is
    /// detached together.
    /// </summary>
    public void RemoveFromParent()
    {
        if (Parent != null)
        {
            Parent.Items.Remove(this);
            Parent = null;
        }
    }

    public void AddChild(BundleItemViewModel item)
    {
        // Files cannot have children, so a request to add one is ignored without an error.
        if (ItemType == BundleItemType.Tablature) return;

        // A previous parent is not detached here, so moving an item needs RemoveFromParent first,
        // or it would be listed under both parents.
        Items.Add(item);
        item.Parent = this;
    }
}


/// <summary>
/// Dialog content showing a collection's tree with a title and a message naming the file being
/// added.
/// </summary>
public class BundlePickerViewModel : BaseViewModel, IDialogContent
{
    BundleViewModel? Bundle_backing;
    string? Title_backing;
    string? Message_backing;

    public BundleViewModel? Bundle
    {
        get => Bundle_backing;
        set
        {
            if (Equals(Bundle_backing, value)) return;
            Bundle_backing = value;
            OnPropertyChanged(nameof(Bundle));
        }
    }

    public string? Title
    {
        get => Title_backing;
        set
        {
            if (string.Equals(Title_backing, value, StringComparison.Ordinal)) return;
            Title_backing = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string? Message
    {
        get => Message_backing;
        set
        {
            if (string.Equals(Message_backing, value, StringComparison.Ordinal)) return;
            Message_backing = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    public BundlePickerViewModel(BundleViewModel bundle, string fileName)
    {
        // Set through the property so the view is notified, before the expansion pass below reads
        // it.
        Bundle = bundle;
        Title = Editor.Bundle_FilePicker_AddFiles_Title;
        // The file name is put into the localized message's format placeholder.
        Message = string.Format(Editor.Bundle_FilePicker_AddFiles_Message, fileName);

        // Every item is expanded so the whole tree is shown in the picker.
        Bundle.ForEachItem(item => item.IsExpanded = true, true);
    }
}

/// <summary>
/// Parameterless subclass built from a sample collection and a fixed name.
/// </summary>
public class DesignBundlePickerViewModel : BundlePickerViewModel
{
    public DesignBundlePickerViewModel()
        : base(new DesignBundleViewModel(), "My first collection")
    {
    }
}
