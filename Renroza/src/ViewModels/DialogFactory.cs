using System;
using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// Builds the dialogs that several screens show the same way.
/// </summary>
public static class DialogFactory
{
    /// <summary>
    /// A dialog to pick one saved tablature; it closes itself when a file is chosen. The picker
    /// loads its folders while the dialog opens.
    /// </summary>
    public static (DialogViewModel dialog, FilePickerViewModel filePicker) FilePicker()
    {
        var filePicker = IoC.Get<FilePickerViewModel>();
        var dialog = new DialogViewModel
        {
            Content = filePicker,
            HideButtons = true
        };
        Initialize(filePicker);
        return (dialog, filePicker);
    }

    private static async void Initialize(FilePickerViewModel filePicker)
    {
        try
        {
            await filePicker.InitializeAsync();
        }
        catch (Exception e)
        {
            e.NotifyAndReport();
        }
    }
}
