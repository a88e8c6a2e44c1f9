/*
 * Represents a section or a subsection node in the bundle tree, with the flag choosing the item
 * type. The longer constructors chain to the basic one, then attach a parent and, in one case, the
 * bundle manager.
 */
using Renroza.Core;

namespace Renroza.ViewModels;

public class BundleSectionViewModel : BundleItemViewModel
{
    public BundleSectionViewModel(string name, bool isSubsection)
    {
        ItemType = isSubsection ? BundleItemType.Subsection : BundleItemType.Section;
        InitName(name, OnRenamed);
    }

    public BundleSectionViewModel(string name, bool isSubsection, BundleItemViewModel parent)
        : this(name, isSubsection)
    {
        Parent = parent;
    }

    public BundleSectionViewModel(string name, bool isSubsection, BundleItemViewModel parent,
        EditorModule_BundleManager manager)
        : this(name, isSubsection)
    {
        Parent = parent;
        Manager = manager;
    }
}
