/*
 * Runs the file actions of a tablature editor: PDF, MP3/WAV and pan-file export, Save and Save As,
 * and the tablature info dialog. Init must run before the commands are used, since it sets Editor,
 * builds every command and registers the editor with the autosave service; Dispose undoes that
 * registration. A save starts in SaveFileAsync and goes through SaveCoreAsync, which branches on
 * FileInfo to a course save, an overwrite of a known local file, or a new-file dialog. Local
 * results pass through OnLocalFileSavedAsync, which rewrites FileInfo so later saves find the
 * file.
 */
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.PDF;
using Renroza.Localization;
using Renroza.Services;
using Renroza.Services.Audio;
using Renroza.Services.Notification;

namespace Renroza.ViewModels;

public class EditorModule_File : TablatureEditorModule
{
    private readonly IDialogManager _dialogManager = null!;
    
    private readonly IEncodingService _encodingService = null!;
    private readonly SyncEngine _fileSync = null!;
    private readonly IUserCourseSyncService _userCourseService = null!;
    private readonly ToastManager _toastManager = null!;
    private readonly AutoSaveService _autoSaveService = null!;

    private ICommand _exportPdfCommand = null!;
    private ICommand _exportMp3Command = null!;
    private ICommand _exportWavCommand = null!;
    private ICommand _exportPanFileCommand = null!;
    private ICommand _saveCommand = null!;
    private ICommand _saveAsCommand = null!;
    private ICommand _tablatureInfoCommand = null!;

    /// <summary>
    /// Assigns no services, so the members that use them only work on an instance built with the
    /// other constructor.
    /// </summary>
    public EditorModule_File()
    {
    }

    public EditorModule_File(IDialogManager dialogManager, IEncodingService encodingService, SyncEngine fileSync,
        IUserCourseSyncService userCourseService, ToastManager toastManager, AutoSaveService autoSaveService)
    {
        _dialogManager = dialogManager;
        _encodingService = encodingService;
        _fileSync = fileSync;
        _userCourseService = userCourseService;
        _toastManager = toastManager;
        _autoSaveService = autoSaveService;
    }

        /// <summary>
        /// All command properties are assigned here and not in a constructor, so they stay null
        /// until Init runs.
        /// </summary>
        public override void Init(TablatureEditorViewModel editor)
        {
            Editor = editor;

            ExportPdfCommand = new AsyncCommand(ExportPdfAsync, observeCanExecute: false);
            ExportMp3Command = new AsyncCommand(async () => await ExportSoundFileAsync(EncodingFormat.Mp3), observeCanExecute: false);
            ExportWavCommand = new AsyncCommand(async () => await ExportSoundFileAsync(EncodingFormat.Wav), observeCanExecute: false);
            ExportPanFileCommand = new AsyncCommand(ExportPanFileAsync, observeCanExecute: false);

            // The command parameter is ignored; Save and Save As differ only in the saveAs flag.
            SaveCommand = new AsyncCommand(async parameter => await SaveFileAsync(false), observeCanExecute: false);
            SaveAsCommand = new AsyncCommand(async parameter => await SaveFileAsync(true), observeCanExecute: false);

            TablatureInfoCommand = new AsyncCommand(TablatureInfoAsync, observeCanExecute: false);

            // The file of this editor is autosaved while it has unsaved changes.
            _autoSaveService.Add(editor);
        }

    /// <summary>
    /// A closed editor keeps no autosaved copy; it is deleted in the background.
    /// </summary>
    public override async void Dispose()
    {
        // Dispose is async void, so nothing can observe an exception it throws; the catch reports
        // failures of the background removal instead.
        try
        {
            await _autoSaveService.RemoveAsync(Editor);
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

        /// <summary>
        /// Each command setter compares with object.Equals and raises PropertyChanged only when the
        /// instance really changes, so reassigning the same command sends no notification.
        /// </summary>
        public ICommand ExportPdfCommand
        {
            get => _exportPdfCommand;
            protected set
            {
                if (object.Equals(_exportPdfCommand, value))
                {
                    return;
                }

                _exportPdfCommand = value;
                OnPropertyChanged(nameof(ExportPdfCommand));
            }
        }
        
        public ICommand ExportMp3Command
        {
            get => _exportMp3Command;
            protected set
            {
                if (object.Equals(_exportMp3Command, value))
                {
                    return;
                }

                _exportMp3Command = value;
                OnPropertyChanged(nameof(ExportMp3Command));
            }
        }
        
        public ICommand ExportWavCommand
        {
            get => _exportWavCommand;
            protected set
            {
                if (object.Equals(_exportWavCommand, value))
                {
                    return;
                }

                _exportWavCommand = value;
                OnPropertyChanged(nameof(ExportWavCommand));
            }
        }

        public ICommand ExportPanFileCommand
        {
            get => _exportPanFileCommand;
            protected set
            {
                if (object.Equals(_exportPanFileCommand, value))
                {
                    return;
                }

                _exportPanFileCommand = value;
                OnPropertyChanged(nameof(ExportPanFileCommand));
            }
        }

        public ICommand SaveCommand
        {
            get => _saveCommand;
            protected set
            {
                if (object.Equals(_saveCommand, value))
                {
                    return;
                }

                _saveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }
        
        public ICommand SaveAsCommand
        {
            get => _saveAsCommand;
            protected set
            {
                if (object.Equals(_saveAsCommand, value))
                {
                    return;
                }

                _saveAsCommand = value;
                OnPropertyChanged(nameof(SaveAsCommand));
            }
        }

        public ICommand TablatureInfoCommand
        {
            get => _tablatureInfoCommand;
            protected set
            {
                if (object.Equals(_tablatureInfoCommand, value))
                {
                    return;
                }

                _tablatureInfoCommand = value;
                OnPropertyChanged(nameof(TablatureInfoCommand));
            }
        }

    private async Task ExportPanFileAsync()
    {
        // Course files and read-only editors are never exported as pan files; the command only
        // gives focus back to the editor.
        if (FileInfo.IsCourse || IsReadOnly)
        {
            Focus();
            return;
        }

        string? filePath = await StorageProvider.ShowSaveFileDialogAsync(FileInfo.FileName, Dialog.Title_ExportFile, FileType.Pan);
        // The whitespace check also covers null and empty, so a cancelled dialog or a blank path
        // both end here.
        if (string.IsNullOrEmpty(filePath) || string.IsNullOrWhiteSpace(filePath))
        {
            Focus();
            return;
        }

        PanFile panFile = await Editor.GetPanFileAsync();
        // The file content is written together with the access token taken from the same PanFile.
        EmptyResult result = await PanFileWriter.WriteToFileAsync(filePath, panFile.Content, panFile.AccessToken);
        // A failed write is reported and focus is returned, and the path is not revealed.
        if (!result.IsSuccess)
        {
            result.NotifyAndReport();
            Focus();
            return;
        }

        NotepanStatics.RevealInExplorer(filePath);
    }

        public async Task ExportPdfAsync()
        {
            if (Tablature == null)
            {
                Focus();
                return;
            }

            // The renderer is shared by the dialog view model and the final write, and the using
            // keeps it alive until the PDF has been written.
            using var renderer = new PDFRenderer();

            ExportPdfViewModel content = new ExportPdfViewModel(Tablature, renderer);

            DialogViewModel dialog = new DialogViewModel
            {
                Content = content,
                HideButtons = true,
                MaximizeWindow = true
            };

            bool ok = await _dialogManager.ShowAsync(dialog);
            if (!ok)
            {
                Focus();
                return;
            }

            // The suggested name comes from GetDefaultFileName: the file name, then the bundle
            // name, then the tablature default.
            string? filePath = await StorageProvider.ShowSaveFileDialogAsync(GetDefaultFileName(), Renroza.Localization.Editor.Export_PDF_Title, FileType.Pdf);
            if (string.IsNullOrEmpty(filePath))
            {
                Focus();
                return;
            }

            using (IoC.LoadingService.Load())
            {
                // Only tracks whose Export flag was left on in the dialog go into the PDF.
                List<TrackLayout> tracks = content.Tracks.Where(t => t.Export).Select(t => t.Track).ToList();
                renderer.WritePdfToFile(tracks, content.GetSettings(), filePath);
                NotepanStatics.RevealInExplorer(filePath);
            }
        }

    public async Task ExportSoundFileAsync(EncodingFormat format)
    {
        bool wavExport = format == EncodingFormat.Wav;
        string filename = Tablature.GetDefaultFileName();
        string title = wavExport ? Dialog.Title_ExportWav : Dialog.Title_ExportMp3;
        // showSelectionChoice lets the dialog offer the current selection as an alternative to the
        // whole tablature.
        ExportAsPageViewModel content = new ExportAsPageViewModel(Tablature, Selection, showSelectionChoice: true);

        DialogViewModel dialog = new DialogViewModel
        {
            Title = title,
            Content = content
        };

        bool ok = await _dialogManager.ShowAsync(dialog);
        if (!ok)
        {
            Focus();
            return;
        }

        FileType filetype = wavExport ? FileType.Wav : FileType.Mp3;
        string? path = await StorageProvider.ShowSaveFileDialogAsync(filename, title, filetype);
        if (string.IsNullOrEmpty(path))
        {
            Focus();
            return;
        }

        using (IoC.LoadingService.Load())
        {
            // The delay starts before encoding and is awaited afterwards, so the loading indicator
            // stays up for at least two seconds. For example, a 0.5 s encode still shows it for 2
            // s, while a 3 s encode shows it for 3 s.
            Task loadingTask = Task.Delay(2000);
            // Encoding runs on the thread pool. The negated ExportFullTablature flag tells the
            // encoder to export only the selection.
            await Task.Run(() => _encodingService.Encode(Tablature, Selection, content.GetTracksToExport(), content.AddMetronomeTrack, format, !content.ExportFullTablature, path));
            await loadingTask;
            NotepanStatics.RevealInExplorer(path);
        }
    }

        private async Task SaveFileAsync(bool saveAs)
        {
            // Read-only editors return at once, without refocusing.
            if (IsReadOnly)
            {
                return;
            }

            if (saveAs)
            {
                // Save As on a course ends here, so it also skips the online-info removal and the
                // refocus below.
                if (FileInfo.IsCourse)
                {
                    return;
                }

                if (FileInfo.IsLocalFile())
                {
                    // A local file is saved as a new file, named through the Common.NameCopy
                    // format and offered in the same folder; other sources fall back to a normal
                    // save.
                    string copyName = string.Format(Common.NameCopy, FileInfo.FileName);
                    await SaveNewFileAsync(copyName, FileInfo.FolderId, notify: true);
                }

                else
                {
                    await SaveCoreAsync(notify: true);
                }
            }

            else
            {
                await SaveCoreAsync(notify: true);
            }

            // FileSource is read after the save, which may already have switched it to LocalFile.
            // This branch also runs whether the save succeeded or not.
            if (FileInfo.FileSource != OpenFileSource.TabLibrary)
            {
                Editor.RemoveOnlineTabInfo();
            }

            Focus();
        }

    /// <summary>
    /// Returns false only when the new-file dialog is cancelled. Course and local saves return true
    /// even when the service gave back no metadata.
    /// </summary>
    public async Task<bool> SaveCoreAsync(bool notify)
    {
        if (FileInfo.FileSource == OpenFileSource.Course)
        {
            await SaveCourseAsync(notify);
            return true;
        }

        if (FileInfo.IsLocalFile())
        {
            await SaveLocalFileAsync(notify);
            return true;
        }

        string defaultFileName = GetDefaultFileName();
        return await SaveNewFileAsync(defaultFileName, null, notify);
    }

    private string GetDefaultFileName()
    {
        if (FileInfo.FileName != Common.Untitled)
        {
            return FileInfo.FileName;
        }

        if (Editor.BundleManager.Bundle != null)
        {
            return Editor.BundleManager.Bundle.GetFileName();
        }

        return Tablature.GetDefaultFileName();
    }

    /// <summary>
    /// Null metadata means the save failed. HasChangesToSave then stays true, and an error toast is
    /// shown only when notify is set.
    /// </summary>
    private async Task SaveCourseAsync(bool notify)
    {
        PanFile panFile = await Editor.GetPanFileAsync();
        var metadata = await _userCourseService.SaveCourseAsync(panFile, FileInfo.RelevantId);
        if (metadata == null)
        {
            if (notify)
            {
                _toastManager.Error(Notifications.SaveFile_Fail, duration: 5, width: 450);
            }

            return;
        }

        FileInfo.HasChangesToSave = false;
        if (notify)
        {
            // The sync conflict check runs only after a successful, notified save, and it decides
            // between the conflict toast and the success toast.
            bool inConflict = await _userCourseService.IsCourseInConflictAsync(FileInfo.RelevantId);
            if (inConflict)
            {
                _toastManager.ShowGenericToast(ToastProviderType.SaveSyncConflict);
            }

            else
            {
                _toastManager.Success(Notifications.SaveFile_Success);
            }
        }
    }

    private async Task<bool> SaveNewFileAsync(string defaultFileName, string? folderId, bool notify)
    {
        // The folder list offered in the dialog is ordered by the user's FolderSortOption setting.
        FolderSortOption folderSortOption = IoC.AppSettings.Get(s => s.FolderSortOption);
        var folderViewModels = await _fileSync.GetFolderViewModels(folderSortOption);
        // The dialog starts with the suggested name and folder; the name and folder the user picks
        // there are what get saved.
        SaveNewFileViewModel saveDialog = new SaveNewFileViewModel(folderViewModels, defaultFileName, folderId);

        DialogViewModel dialog = new DialogViewModel
        {
            Content = saveDialog,
            Title = Renroza.Localization.Editor.Save_DialogTitle
        };

        bool ok = await _dialogManager.ShowAsync(dialog);
        if (!ok)
        {
            return false;
        }

        PanFile panFile = await Editor.GetPanFileAsync();
        var metadata = await _fileSync.SaveNewFileAsync(panFile, saveDialog.FileName, saveDialog.FolderId);
        await OnLocalFileSavedAsync(metadata, notify);
        // True here only means the dialog was accepted; a failed save is still reported through
        // OnLocalFileSavedAsync.
        return true;
    }

    private async Task SaveLocalFileAsync(bool notify)
    {
        PanFile panFile = await Editor.GetPanFileAsync();
        // Overwrites the stored file identified by FileInfo.RelevantId.
        ClientUserFile? metadata = await _fileSync.SaveFileAsync(panFile, FileInfo.RelevantId);
        await OnLocalFileSavedAsync(metadata, notify);
    }

    private async Task OnLocalFileSavedAsync(ClientUserFile? metadata, bool notify)
    {
        if (metadata == null)
        {
            if (notify)
            {
                _toastManager.Error(Notifications.SaveFile_Fail, duration: 5, width: 450);
            }

            return;
        }

        // From here on the editor treats the file as a local file with the returned id, folder and
        // name. The next save therefore goes through SaveLocalFileAsync instead of asking for a
        // name again.
        FileInfo.FileSource = OpenFileSource.LocalFile;
        FileInfo.RelevantId = metadata.Id;
        FileInfo.FolderId = metadata.FolderId;
        FileInfo.FileName = metadata.Name;
        FileInfo.HasChangesToSave = false;

        if (notify)
        {
            bool inConflict = await _fileSync.IsFileInConflictAsync(FileInfo.RelevantId);
            if (inConflict)
            {
                _toastManager.ShowGenericToast(ToastProviderType.SaveSyncConflict);
            }

            else
            {
                _toastManager.Success(Notifications.SaveFile_Success);
            }
        }
    }

        private async Task TablatureInfoAsync()
        {
            if (Tablature == null)
            {
                return;
            }

            // Users without premium get the dialog in read-only mode, and its values are never
            // applied.
            bool isReadOnly = !IoC.Authorization.HasPremium();
            TablatureInfoViewModel content = new TablatureInfoViewModel(Tablature, isReadOnly);

            DialogViewModel info = new DialogViewModel
            {
                Title = Renroza.Localization.Editor.TabInfo_Title,
                OkButtonText = Renroza.Localization.Editor.TabInfo_OkButtonText,
                Content = content
            };

            bool ok = await _dialogManager.ShowAsync(info);
            if (!ok)
            {
                return;
            }

            // The content's own IsReadOnly is checked, so nothing is applied whenever the dialog
            // ends up read-only.
            if (content.IsReadOnly)
            {
                return;
            }

            // Don't apply values if we didn't really change them
            bool changed = false;
            if (Tablature.Name.Name != content.Title)
            {
                Tablature.Name.ChangeName(content.Title);
                changed = true;
            }

            if (Tablature.Artist.Name != content.Artist)
            {
                Tablature.Artist.ChangeName(content.Artist);
                changed = true;
            }

            if (Tablature.Comment != content.Comment)
            {
                Tablature.Comment = content.Comment;
                changed = true;
            }

            // MarkDirty is called once, however many of the three fields changed.
            if (changed)
            {
                MarkDirty();
            }
        }
}
