/*
 * Holds one file's display state, built from a ClientUserFile and later refreshed by UpdateValues,
 * with each property setter going through SetField. The comma-separated scale string becomes a
 * full label joined with " | " and a short label that counts the extra scales. Renames are checked
 * through the injected file actions, and the host references let the item take part in selection
 * and clicks.
 */
using Renroza.Services;

namespace Renroza.ViewModels;

public class LocalFileViewModel : EditableNameViewModel, IDragDropSource, ISelectableItem, IClickableItem
{
    public IClickableItemHost? ClickableHost { get; set; }
    public ISelectableItemHost? SelectableHost { get; set; }
    public IFileActions FileActions { get; set; }
    public string Id
    {
        get;
        set => SetField(ref field, value);
    }
    public string FolderId
    {
        get;
        set => SetField(ref field, value);
    }
    public string FolderName {
        get;
        set => SetField(ref field, value);
    }
    public DateTime LastActivity
    {
        get;
        set => SetField(ref field, value);
    }
    public bool IsBundle {
        get;
        set => SetField(ref field, value);
    }
    public string Scale {
        get;
        set => SetField(ref field, value);
    }
    public string ScaleShort
    {
        get;
        set => SetField(ref field, value);
    }
    public bool ShowScaleTooltip {
        get;
        set => SetField(ref field, value);
    }
    public bool ShowFolderName {
        get;
        protected set => SetField(ref field, value);
    }
    public bool IsSelected {
        get;
        set => SetField(ref field, value);
    }
    public bool Highlight {
        get;
        set => SetField(ref field, value);
    }
    
    public LocalFileViewModel()
    {
        
    }
    
    public LocalFileViewModel(ClientUserFile file, string? folderName, IFileActions fileExplorer, IClickableItemHost clickableHost, ISelectableItemHost selectableHost, bool showFolderName)
    {
        FileActions = fileExplorer;
        ClickableHost = clickableHost;
        SelectableHost = selectableHost;
        ShowFolderName = showFolderName;
        // The lambda reads Id and FileActions each time it is called, not when it is created, so
        // it checks against whatever Id holds at that moment.
        InitName(file.Name, null, async newName => await FileActions.CanRenameFileAsync(Id, newName));
        Id = file.Id;
        FolderId = file.FolderId;
        FolderName = folderName ?? "";
        LastActivity = file.LastActivityUtc;
        IsBundle = file.IsBundle;
        SetScale(file.Scale);
    }

    /// <summary>
    /// Refreshes everything except Id, the name and ShowFolderName from a newer copy of the file.
    /// </summary>
    public void UpdateValues(ClientUserFile file)
    {
        FolderId = file.FolderId;
        // The folder name comes from the file record here, while the constructor takes it as a
        // separate argument; in both places null becomes an empty string.
        FolderName = file.FolderName ?? "";
        LastActivity = file.LastActivityUtc;
        IsBundle = file.IsBundle;
        SetScale(file.Scale);
    }

    private void SetScale(string scaleString)
    {
        // Example: "C# Annaziska 9,F Low Pygmy 19" gives Scale "C# Annaziska 9 | F Low Pygmy 19",
        // ScaleShort "C# Annaziska 9 (+1)" and a visible tooltip. An empty string gives no
        // entries, so both labels are empty and the tooltip is off. Entries are not trimmed in
        // Scale; only the first one is trimmed in ScaleShort.
        var scales = scaleString.Split(',', StringSplitOptions.RemoveEmptyEntries);
        Scale = string.Join(" | ", scales);
        if (scales.Count() > 1)
        {
            ScaleShort = $"{scales[0].Trim()} (+{scales.Count()-1})";
            ShowScaleTooltip = true;
        }
        else
        {
            ScaleShort = Scale;
            ShowScaleTooltip = false;
        }
    }
}
