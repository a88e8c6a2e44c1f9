using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;
using Renroza.Core;
using Renroza.Localization;
using Renroza.ViewModels;

namespace Renroza.Services;

/// <summary>
/// The autosaved copies on disk, listed in the report file.
/// </summary>
public class AutoSaveReport
{
    public List<AutoSaveItem> Items { get; set; } = new();
}

/// <summary>
/// One autosaved copy: the .pan file written from an open editor, with what is needed to open it
/// again as the file it was.
/// </summary>
public class AutoSaveItem
{
    public string FileName { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    /// <summary>
    /// The OpenFileInfo.Id of the editor the copy was made from.
    /// </summary>
    public string OpenFileId { get; set; } = string.Empty;
    public OpenFileSource FileSource { get; set; }
    public string? RelevantId { get; set; }
    public string? FolderId { get; set; }
    public TablatureWritePermission Access { get; set; }
    public DateTime SavedAt { get; set; }

    /// <summary>
    /// The file the copy was made from, with unsaved changes: saving it writes where the original
    /// would have been saved.
    /// </summary>
    public OpenFileInfo ToFileInfo(string accessToken)
    {
        return new OpenFileInfo
        {
            FileName = FileName,
            FileSource = FileSource,
            RelevantId = RelevantId!,
            FolderId = FolderId!,
            Access = Access,
            AccessToken = accessToken,
            HasChangesToSave = true
        };
    }
}

/// <summary>
/// Keeps a copy of every open editor with unsaved changes, written every Interval while editing,
/// so that the changes survive a crash: the next start offers them back (RecoverAsync). A saved
/// or closed file loses its copy, and an orderly shutdown removes them all (ClearAsync).
/// </summary>
public class AutoSaveService
{
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(30);

    public static string Folder => Path.Combine(Paths.AppDataFolder, "AutoSave");
    private static string ReportPath => Path.Combine(Folder, "report.json");

    private readonly IDialogManager _dialogManager;
    private readonly List<TablatureEditorViewModel> _editors = new();
    /// <summary>
    /// OpenFileInfo.Id -> the file version the copy holds, so an unchanged file is not written
    /// again.
    /// </summary>
    private readonly Dictionary<string, int> _savedVersions = new();
    private readonly SemaphoreSlim _lock = new(1, 1);
    private DispatcherTimer? _timer;

    public AutoSaveService(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// An open editor, autosaved from now on; the timer starts with the first one. A save clears
    /// its file's HasChangesToSave, and the copy of that file is deleted at once.
    /// </summary>
    public void Add(TablatureEditorViewModel editor)
    {
        _editors.Add(editor);
        editor.WhenAnyValue(e => e.FileInfo.HasChangesToSave)
            .Where(hasChanges => !hasChanges)
            .Subscribe(async _ =>
            {
                try
                {
                    await RemoveCopyAsync(editor.FileInfo);
                }
                catch (Exception exception)
                {
                    exception.Report();
                }
            });
        if (_timer == null)
        {
            _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = Interval };
            _timer.Tick += OnTimerTick;
            _timer.Start();
        }
    }

    /// <summary>
    /// A closed editor: its copy is deleted.
    /// </summary>
    public async Task RemoveAsync(TablatureEditorViewModel editor)
    {
        _editors.Remove(editor);
        if (editor.FileInfo != null)
            await RemoveCopyAsync(editor.FileInfo);
    }

    private async Task RemoveCopyAsync(OpenFileInfo info)
    {
        await _lock.WaitAsync();
        try
        {
            _savedVersions.Remove(info.Id);
            var report = await ReadReportAsync();
            if (RemoveItems(report, item => item.OpenFileId == info.Id))
                await WriteReportAsync(report);
        }
        finally
        {
            _lock.Release();
        }
    }

    private async void OnTimerTick(object? sender, EventArgs e)
    {
        try
        {
            await SaveAsync();
        }
        catch (Exception exception)
        {
            exception.Report();
        }
    }

    /// <summary>
    /// One autosave pass: a copy is written for each editor whose file changed since its last copy,
    /// and the copy of a file saved since is deleted.
    /// </summary>
    public async Task SaveAsync()
    {
        await _lock.WaitAsync();
        try
        {
            var report = await ReadReportAsync();
            var changed = false;

            foreach (var editor in _editors.ToList())
            {
                var info = editor.FileInfo;
                // An editor still opening has no file yet.
                if (info == null)
                    continue;

                if (!info.HasUnsavedChanges())
                {
                    _savedVersions.Remove(info.Id);
                    changed |= RemoveItems(report, item => item.OpenFileId == info.Id);
                    continue;
                }

                if (_savedVersions.TryGetValue(info.Id, out var version) && version == info.Version)
                    continue;

                Directory.CreateDirectory(Folder);
                var path = Path.Combine(Folder, info.Id + ".pan");
                var panFile = await editor.GetPanFileAsync();
                var result = await PanFileWriter.WriteToFileAsync(path, panFile);
                if (!result.IsSuccess)
                {
                    result.Report();
                    continue;
                }

                _savedVersions[info.Id] = info.Version;
                report.Items.RemoveAll(item => item.OpenFileId == info.Id);
                report.Items.Add(new AutoSaveItem
                {
                    FileName = info.FileName,
                    FilePath = path,
                    OpenFileId = info.Id,
                    FileSource = info.FileSource,
                    RelevantId = info.RelevantId,
                    FolderId = info.FolderId,
                    Access = info.Access,
                    SavedAt = DateTime.UtcNow
                });
                changed = true;
            }

            if (changed)
                await WriteReportAsync(report);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// The copies that a former session left (it did not shut down in order), read from the
    /// report; only those whose file is still there.
    /// </summary>
    public async Task<AutoSaveReport> GetRecoverableAsync()
    {
        var report = await ReadReportAsync();
        var openIds = _editors.Select(e => e.FileInfo?.Id).ToHashSet();
        report.Items = report.Items.Where(item => !openIds.Contains(item.OpenFileId) && File.Exists(item.FilePath)).ToList();
        return report;
    }

    /// <summary>
    /// At start: when the last session left autosaved copies, the AutoSaveDialog lists them. On OK
    /// each copy is read and given to <paramref name="openAsync"/> (open it in an editor, e.g.
    /// with item.ToFileInfo(panFile.AccessToken)); on cancel they are dropped. Either way the
    /// copies are offered once. Returns true when they were restored.
    /// </summary>
    public async Task<bool> RecoverAsync(Func<PanFile, AutoSaveItem, Task> openAsync)
    {
        var recoverable = await GetRecoverableAsync();
        if (recoverable.Items.Count == 0)
            return false;

        var dialog = new DialogViewModel
        {
            Title = Dialog.AutoSave_Title,
            OkButtonText = Dialog.AutoSave_Restore,
            Content = new AutoSaveDialog(recoverable)
        };
        var restore = await _dialogManager.ShowAsync(dialog);

        if (restore)
        {
            foreach (var item in recoverable.Items)
            {
                var result = PanFileReader.ReadFromPath(item.FilePath);
                if (!result.IsSuccess)
                {
                    result.NotifyAndReport();
                    continue;
                }
                await openAsync(result.Value, item);
            }
        }

        var ids = recoverable.Items.Select(item => item.OpenFileId).ToHashSet();
        await _lock.WaitAsync();
        try
        {
            var report = await ReadReportAsync();
            if (RemoveItems(report, item => ids.Contains(item.OpenFileId)))
                await WriteReportAsync(report);
        }
        finally
        {
            _lock.Release();
        }

        return restore;
    }

    /// <summary>
    /// At an orderly shutdown, when every open file was saved or given up: no copy is kept.
    /// </summary>
    public async Task ClearAsync()
    {
        await _lock.WaitAsync();
        try
        {
            _timer?.Stop();
            _savedVersions.Clear();
            if (Directory.Exists(Folder))
                await Task.Run(() => Directory.Delete(Folder, true));
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Removes the matching items and their files; true when any was removed.
    /// </summary>
    private static bool RemoveItems(AutoSaveReport report, Func<AutoSaveItem, bool> match)
    {
        var removed = report.Items.Where(match).ToList();
        foreach (var item in removed)
        {
            report.Items.Remove(item);
            if (File.Exists(item.FilePath))
                File.Delete(item.FilePath);
        }
        return removed.Count > 0;
    }

    private static async Task<AutoSaveReport> ReadReportAsync()
    {
        if (!File.Exists(ReportPath))
            return new AutoSaveReport();

        await using var stream = File.OpenRead(ReportPath);
        return await JsonSerializer.DeserializeAsync(stream, JsonContext.Default.AutoSaveReport) ?? new AutoSaveReport();
    }

    private static async Task WriteReportAsync(AutoSaveReport report)
    {
        Directory.CreateDirectory(Folder);
        await using var stream = File.Create(ReportPath);
        await JsonSerializer.SerializeAsync(stream, report, JsonContext.Default.AutoSaveReport);
    }
}
