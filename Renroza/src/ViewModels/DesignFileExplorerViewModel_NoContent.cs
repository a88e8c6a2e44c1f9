/*
 * Design-time variant that clears the sample items to preview the explorer's empty state.
 */
using System.Collections.Generic;

namespace Renroza.ViewModels;

// Empty state for files page
public class DesignFileExplorerViewModel_NoContent : DesignFileExplorerViewModel
{
    public DesignFileExplorerViewModel_NoContent()
    {
        SetFiles(new List<LocalFileViewModel>());
    }
}
