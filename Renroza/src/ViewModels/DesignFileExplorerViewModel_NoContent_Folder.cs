/*
 * Design-time variant for an empty folder. It sets a blank current folder first and then an empty
 * file list.
 */
using System.Collections.Generic;

namespace Renroza.ViewModels;

public class DesignFileExplorerViewModel_NoContent_Folder : DesignFileExplorerViewModel
{
    public DesignFileExplorerViewModel_NoContent_Folder()
    {
        CurrentFolder = new FolderViewModel();
        SetFiles(new List<LocalFileViewModel>());
    }
}
