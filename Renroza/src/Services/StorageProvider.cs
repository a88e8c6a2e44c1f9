/*
 * Wraps Avalonia's file pickers for saving and opening, turning picked items into local file
 * system paths. Init must supply the TopLevel first, since the private provider property
 * dereferences it without a check. Both dialogs run on the UI thread through the dispatcher, and
 * the save dialog remembers the folder of the last saved file as its next starting location.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using System.IO;

namespace Renroza.Services;

public static class StorageProvider 
{
    private static TopLevel? _topLevel;
    private static IStorageFolder? _suggestedStartLocation;
    private static IStorageProvider _storageProvider => _topLevel!.StorageProvider;

    public static void Init(TopLevel topLevel) => _topLevel = topLevel;

    public static async Task<string?> ShowSaveFileDialogAsync(string suggestedFileName, string title, FileType fileType)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // GetFileType is called twice, giving separate but equal filters; for Pdf the first
            // pattern "*.pdf" yields the default extension ".pdf".
            var options = new FilePickerSaveOptions
            {
                SuggestedFileName = suggestedFileName.SanitizeFileName(),
                SuggestedStartLocation = _suggestedStartLocation, // IStorageFolder
                ShowOverwritePrompt = true,
                // A name typed without extension gets the type's one (pickers without type-driven extensions, e.g. Linux).
                DefaultExtension = Path.GetExtension(GetFileType(fileType).Patterns![0]),
                FileTypeChoices = new List<FilePickerFileType> { GetFileType(fileType) }
            };

            var file = await _storageProvider.SaveFilePickerAsync(options);
            // Null means the user cancelled; the remembered start location stays as it was.
            if (file is null) return null;

            _suggestedStartLocation = await file.GetParentAsync();

            var path = file.TryGetLocalPath();
            // A file without a local path is reported with OS details but still returned as null
            // or empty, so callers must check.
            if (string.IsNullOrEmpty(path)) new Exception($"IStorageFile.TryGetLocalPath returned null ({file.ToString()}). {LocalDevice.GetOSInformation()}").Report();
            return path;
        });
    }

    public static async Task<List<string>> ShowOpenFileDialogAsync(bool allowMultiple, string title)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // Opening always filters to .pan files and does not use the remembered start location.
            var options = new FilePickerOpenOptions { AllowMultiple = allowMultiple, FileTypeFilter = [GetFileType(FileType.Pan)] };

            var storageFiles = await _storageProvider.OpenFilePickerAsync(options);
            var filePaths = new List<string>();

            if (storageFiles is null) return filePaths;

            foreach (var file in storageFiles)
            {
                var path = file.TryGetLocalPath();
                // Items without a local path are reported and left out, so the list can be shorter
                // than the selection or empty.
                if (string.IsNullOrEmpty(path)) new Exception($"IStorageFile.TryGetLocalPath returned null ({file.ToString()}). {LocalDevice.GetOSInformation()}").Report();
                else filePaths.Add(path);
            }
            
            return filePaths;
        });
    }

    private static FilePickerFileType GetFileType(FileType type)
    {
        // Unlisted types throw NotImplementedException; the Pan label comes from the current
        // localization.
        return type switch
        {
            FileType.Pan => new FilePickerFileType(Localization.Shared.NotepanTablatures)
            {
                Patterns = ["*.pan"]
            },
            FileType.Pdf => new FilePickerFileType("PDF")
            {
                Patterns = ["*.pdf"],
                MimeTypes = ["application/pdf"]
            },
            FileType.Wav => new FilePickerFileType("Audio WAV")
            {
                Patterns = ["*.wav"],
                MimeTypes = ["audio/wav", "audio/x-wav"]
            },
            FileType.Mp3 => new FilePickerFileType("Audio MP3")
            {
                Patterns = ["*.mp3"],
                MimeTypes = ["audio/mpeg"]
            },
            _ => throw new NotImplementedException($"File type {type} not implemented"),
        }; ;
    }
}
