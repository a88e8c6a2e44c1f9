/*
 * Fills a file view model with fixed sample values, placeholder hosts and placeholder file
 * actions, so it can be shown without a service or a real file.
 */
namespace Renroza.ViewModels;

public class DesignLocalFileViewModel : LocalFileViewModel
{
    public DesignLocalFileViewModel()
    {
        FileActions = new DummyFileActions();
        SelectableHost = new DummySelectableItemHost();
        ClickableHost = new DummyClickableItemHost();
        // Renaming here only sets IsRenaming, and no name check runs.
        RenameCommand = new RelayCommand(() =>
        {
            IsRenaming = true;
        });
        Name = "Malte Marten - When the Wind Talks";
        FolderName = "My folder";
        ShowFolderName = true;
        IsBundle = false;
        // ScaleShort, Scale and ShowScaleTooltip are assigned directly, so the comma-splitting in
        // the base class's SetScale never runs for this sample.
        ScaleShort = "C# Annaziska 9";
        ShowScaleTooltip = true;
        Scale = "C# Annaziska 9 | F Low Pygmy 19";
        LastActivity = DateTime.UtcNow.AddHours(-6);
    }
}
