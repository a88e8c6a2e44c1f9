/*
 * Builds a fixed sample bundle for the designer. It has one expanded section, holding an expanded
 * subsection with two tablatures plus two direct tablatures, followed by two top-level tablatures.
 * The parameterless constructor supplies a design manager built on a design tablature editor, and
 * every tablature item shares the same manager.
 */
using System.Collections.ObjectModel;

namespace Renroza.ViewModels;

public class DesignBundleViewModel : BundleViewModel
{
    public DesignBundleViewModel()
        : this(new DesignEditorModule_BundleManager(new DesignTablatureEditorViewModel()))
    {
    }

    public DesignBundleViewModel(EditorModule_BundleManager manager)
        : base("Sample Studio", "Demo Course")
    {
        // Tablatures 1 and 5 get a non-empty Link. The section nodes receive no parent or manager.
        Items = new ObservableCollection<BundleItemViewModel>
        {
            new BundleSectionViewModel("Section 1", false)
            { IsExpanded = true, Items = new ObservableCollection<BundleItemViewModel>
            {
                new BundleSectionViewModel("Subsection 1", true)
                {
                    IsExpanded = true, Items = new ObservableCollection<BundleItemViewModel>
                    {
                        new DesignBundleTablatureViewModel(manager, "Tablature 1")
                        {
                            Link = "qmsdjfhqdsfkdjsh"
                        },
                        new DesignBundleTablatureViewModel(manager, "Tablature 2")
                    }
                },
                new DesignBundleTablatureViewModel(manager, "Tablature 3"),
                new DesignBundleTablatureViewModel(manager, "Tablature 4")
            }},
            new DesignBundleTablatureViewModel(manager, "Tablature 5")
            {
                Link = "qmsdjfhqdsfkdjsh"
            },
            new DesignBundleTablatureViewModel(manager, "Tablature 6")
        };
    }
}
