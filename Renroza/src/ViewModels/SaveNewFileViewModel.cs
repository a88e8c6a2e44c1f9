/*
 * Collects a file name and a target folder for saving a new file. The constructor picks the folder
 * whose Id matches the given default, or the first folder when no default is given or none
 * matches. Editing the name clears its earlier error, and HasError requires a name that isn't
 * blank.
 */
using System.Collections.Generic;
using System.Linq;
using Renroza.Core.Localization;

namespace Renroza.ViewModels;

public class SaveNewFileViewModel : ErrorBaseViewModel, IDialogContent
{
    private string _fileName;
    public string FileName
    {
        get => _fileName;
        set
        {
            if (string.Equals(_fileName, value, StringComparison.Ordinal))
                return;
            _fileName = value;
            // Runs before the change notification, so the old required-field error is gone by the
            // time the new name is announced.
            OnFileNameChanged();
            OnPropertyChanged();
        }
    }


    private List<FolderViewModel> _folders;
    public List<FolderViewModel> Folders
    {
        get => _folders;

        // Protected, so only this class and its subclasses, such as the design-time one, can
        // replace the list.
        protected set
        {
            if (Equals(_folders, value))
                return;
            _folders = value;
            OnPropertyChanged();
        }
    }

    private FolderViewModel _selectedFolder;
    public FolderViewModel SelectedFolder
    {
        get => _selectedFolder;
        set
        {
            if (Equals(_selectedFolder, value))
                return;
            _selectedFolder = value;
            // FolderId is derived from SelectedFolder, so its change is announced here as well.
            OnPropertyChanged(nameof(FolderId));
            OnPropertyChanged();
        }
    }


    public string FolderId
    {
        get
        {
            // Turns an empty Id into null, so callers get null for both a null Id and an empty
            // one.
            if (!string.IsNullOrEmpty(SelectedFolder.Id))
                return SelectedFolder.Id;
            return null;
        }
    }
    public SaveNewFileViewModel()
    {
    }
    public SaveNewFileViewModel(List<FolderViewModel> folders, string defaultFileName, string defaultFolderId)
    {
        Folders = folders;
        FileName = defaultFileName;
        // Both branches read Folders[0], so the list must not be empty. In the second branch, a
        // default id that matches no folder falls back to the first folder.
        if (string.IsNullOrEmpty(defaultFolderId))
        {
            SelectedFolder = Folders[0];
        }
        else
        {
            SelectedFolder = Folders.FirstOrDefault(f => f.Id == defaultFolderId, Folders[0]);
        }
    }

    private void OnFileNameChanged()
    {
        ClearError(nameof(FileName));
    }

    public bool HasError()
    {
        ClearAllErrors();

        // A name made only of spaces also fails. The error is stored under FileName with the
        // localized required-field text.
        if (string.IsNullOrWhiteSpace(FileName) || string.IsNullOrEmpty(FileName))
        {
            AddError(nameof(FileName), Common.Field_FieldRequired);

        }
        return HasErrors;
    }
}

/// <summary>
/// Sample data for the designer: four folders sharing one dummy host, with the first one
/// preselected.
/// </summary>
public class DesignSaveNewFileViewModel : SaveNewFileViewModel
{
    public DesignSaveNewFileViewModel() : base()
    {
        DummyFolderActions dummy = new DummyFolderActions();
        FileName = "Endless Annaziska";
        Folders =
        [
            new FolderViewModel
            {
                Host = dummy,
                Name = "Folder 1",
                TablaturesCount = 5,
            },
            new FolderViewModel
            {
                Host = dummy,
                Name = "Folder 2",
                TablaturesCount = 17,
            },
            new FolderViewModel
            {
                Host = dummy,
                Name = "Folder 3",
                TablaturesCount = 0,
            },
            new FolderViewModel
            {
                Host = dummy,
                Name = "Folder 4",
                TablaturesCount = 1,
            },
        ];

        SelectedFolder = Folders[0];
    }
}
