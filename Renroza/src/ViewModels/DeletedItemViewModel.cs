using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// One file in the trash: a file row that the trash restores or deletes definitively through its
/// Host, and that shows when it was deleted. It is not renamed there.
/// </summary>
public class DeletedItemViewModel : LocalFileViewModel
{
    public IDeletedItemHost Host { get; set; }

    public DateTime DeletedAt
    {
        get;
        set => SetField(ref field, value);
    }

    /// <summary>
    /// Parameterless constructor for the designer subclass.
    /// </summary>
    public DeletedItemViewModel()
    {
    }

    public DeletedItemViewModel(ClientUserFile file, TrashViewModel host)
        : base(file, file.Folder?.Name, new DummyFileActions(), host, host, showFolderName: true)
    {
        Host = host;
        DeletedAt = file.DeletedAtUtc ?? DateTime.UtcNow;
    }
}

/// <summary>
/// Filled-in trash entry for the designer.
/// </summary>
public class DesignDeletedItemViewModel_File : DeletedItemViewModel
{
    public DesignDeletedItemViewModel_File()
    {
        Host = new DesignTrashHost();
        SelectableHost = new DummySelectableItemHost();
        ClickableHost = new DummyClickableItemHost();
        Name = "Malte Marten - When the Wind Talks";
        FolderName = "My folder";
        ShowFolderName = true;
        ScaleShort = "C# Annaziska 9";
        ShowScaleTooltip = true;
        Scale = "C# Annaziska 9 | F Low Pygmy 19";
        DeletedAt = DateTime.UtcNow.AddDays(-2);
    }

    private class DesignTrashHost : IDeletedItemHost
    {
        public System.Windows.Input.ICommand DeleteItemCommand { get; set; } = new DummyCommand();
        public System.Windows.Input.ICommand RestoreItemCommand { get; set; } = new DummyCommand();
    }
}
