using System.Collections.ObjectModel;
using System.Linq;
namespace Renroza.ViewModels;

public class DesignMyTabsViewModel : MyTabsViewModel
{
    public DesignMyTabsViewModel()
    {
        Content = new DesignFileExplorerViewModel();

        // Every command is a no-op stub, so invoking any of them in this view model does nothing.
        NewTablatureCommand = new DummyCommand();
        AddFolderCommand = new DummyCommand();
        DeleteFolderCommand = new DummyCommand();
        DuplicateFolderCommand = new DummyCommand();
        PinFolderCommand = new DummyCommand();

        // First throws if no tab item has the PublishedTabs tab, so TabItems must already contain
        // it when this constructor runs.
        TabItems.First(t => t.Tab == MyTabsPage.PublishedTabs).NotificationsCount = 3;

        // One shared host instance serves all sample folders.
        var host = new DummyFolderActions();
        // The repeated "Folder 4" entries are separate objects with equal names, and one name is
        // deliberately long.
        Folders = new ObservableCollection<FolderViewModel>
        {
            new() { Host = host, Name = "Folder 1", TablaturesCount = 5 },
            new() { Host = host, Name = "Folder 2", TablaturesCount = 17 },
            new() { Host = host, Name = "Folder 3", TablaturesCount = 0 },
            new() { Host = host, Name = "Folder 4 un nom très très long", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 },
            new() { Host = host, Name = "Folder 4", TablaturesCount = 1 }
        };

        SelectedTabItem = TabItems[0];
    }

    protected override void OnSelectedFolderChanged()
    {
        // Returning on null means that clearing the folder does not also clear the tab selection.
        if (SelectedFolder == null)
        {
            return;
        }

        SelectedTabItem = null;
    }

    protected override void OnSelectedTabItemChanged()
    {
        if (SelectedTabItem == null)
        {
            return;
        }

        // Selecting a tab clears the folder, so at most one of the two stays selected.
        SelectedFolder = null;
    }
}
