/*
 * Fills a trash view with fixed sample content for the designer: a search text and its formatted
 * tag, the first sort option, no-op commands and eight sample items. The list is assigned directly
 * rather than through SetFiles, so it is not sorted, and no selection reset or empty-state update
 * follows.
 */
using System.Collections.ObjectModel;
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class DesignTrashViewModel : TrashViewModel
{
    public DesignTrashViewModel()
    {
        SearchText = "search text";
        SearchTag = string.Format(MyTabs.Search_Tag, SearchText);
        SelectedSortOption = SortOptions[0];
        
        DeleteItemCommand = new DummyCommand();
        RestoreItemCommand = new DummyCommand();
        // The two "all" commands have protected setters, which a subclass may use.
        RestoreAllCommand = new DummyCommand();
        DeleteAllCommand = new DummyCommand();
        RestoreSelectedItemsCommand = new DummyCommand();
        DeleteSelectedItemsCommand = new DummyCommand();
        
        Items = new ObservableCollection<DeletedItemViewModel>()
        {
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
            new DesignDeletedItemViewModel_File(),
        };
    }
}
