/*
 * Builds a section manager preloaded with a fixed, flat list of three sections, each followed by
 * its subsections, so the section list can be shown without a tempo track. It only uses the
 * constructor: `Init` is never called, so no `ShowSubsections` handler is registered and
 * `EditSectionCommand` stays null.
 */
using System.Collections.ObjectModel;

namespace Renroza.ViewModels;

public class DesignEditorModule_SectionManager : EditorModule_SectionManager
{
    public DesignEditorModule_SectionManager(TablatureEditorViewModel editor)
    {
        // The protected setter lets this subclass put a command in place that does nothing,
        // instead of the `RelayCommand` that `Init` would create.
        GoToSectionCommand = new DummyCommand();
        Editor = editor;
        // Every entry uses a parameterless constructor, so each `BarIndex` stays 0. Only "Groove
        // B", "B - 1" and "B - 2" start selected.
        Sections = new ObservableCollection<BaseSectionViewModel>
        {
            new SectionViewModel
            {
                Name = "Groove A",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "A - 1",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "A - 2",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "A - 3",
                Host = this
            },
            new SectionViewModel
            {
                Name = "Groove B",
                IsSelected = true,
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "B - 1",
                IsSelected = true,
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "B - 2",
                IsSelected = true,
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "B - 3",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "B - 4",
                Host = this
            },
            new SectionViewModel
            {
                Name = "Groove C",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "C - 1",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "C - 2",
                Host = this
            },
            new SubsectionViewModel
            {
                Name = "C - 3",
                Host = this
            }
        };
    }
}
