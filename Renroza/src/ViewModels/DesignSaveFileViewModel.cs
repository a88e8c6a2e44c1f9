/*
 * Builds a save dialog model filled with sample rows for design-time previews. It sets Text to a
 * localized message resource and assigns a list of SaveItem rows with varying icons, names and
 * scale labels. It then calls the inherited InitItems, which links each row's Save checkbox to the
 * SaveAll checkbox exactly as the regular constructor does.
 */
using Renroza.Localization;
using System.Collections.Generic;

namespace Renroza.ViewModels;

public class DesignSaveFileViewModel : SaveFileViewModel
{
    public DesignSaveFileViewModel()
    {
        // Text is set before Items; neither assignment depends on the other, and each raises its
        // own change notification.
        Text = MyTabs.Dialog_SaveFile_Message_Multi_CloseApp;

        // The list is assigned directly to Items so that InitItems below finds it; many rows
        // repeat the same name and scale label and differ only by icon.
        Items = new List<SaveItem>() {
            new SaveItem()
            {
                // Icon holds a plain icon name string that is passed through unchanged; "file",
                // "list-music" and "graduation-cap" are the names used in this list.
                Icon = "file",
                Name = "My tablature 1",
                Save = true,
                Scale = "F Low Pygmy 19"
            },
            new SaveItem()
            {
                Icon = "file",
                Name = "My tablature 2",
                Save = true,
                Scale = "D Ashakiran 15"
            },
             new SaveItem()
            {
                Icon = "file",
                Name = "My tablature 3",
                Save = false,
                Scale = "D Kurd 18"
            },
             new SaveItem()
            {
                Icon = "list-music",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "graduation-cap",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                         new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
                        new SaveItem()
            {
                Icon = "file",
                Name = "When the Wind Talks - Ilse Varno",
                Save = true,
                Scale = "C# Ysha Savita 9"
            },
        };
        // This call must come after Items is assigned, because InitItems iterates Items. It forces
        // every row's Save to true, so the third row's false does not survive. It also sets
        // SaveAll to true and subscribes the two-way checkbox sync. The parameterless base
        // constructor does none of this, so without the call the rows and SaveAll would stay
        // unlinked.
        InitItems();
    }
}
