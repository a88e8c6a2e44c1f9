/*
 * Dialog content for choosing an existing folder or creating one inline. The parameterless
 * constructor sets up commands that enter and leave the create-folder view. The SyncEngine
 * constructor chains to it, adds the confirm command and reads the folder sort setting.
 * InitializeAsync loads the folder list. Confirming creates the folder through SyncEngine, selects
 * a view model for it and raises RequestClose.
 */
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class FolderPickerViewModel : ErrorBaseViewModel, IDialogContent
{
    private readonly SyncEngine _fileSync;
    private FolderSortOption _sortOption;

    public List<FolderViewModel>? Folders
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public FolderViewModel? SelectedFolder
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsCreateFolderView
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public string NewFolderName
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = string.Empty;

    public bool RequestClose
    {
        get => field;
        set
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand NewFolderCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand CancelNewFolderCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ConfirmNewFolderCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public FolderPickerViewModel()
    {
        // new folder flow
        NewFolderCommand = new RelayCommand(() =>
        {
            // Prefills the name box with the localized default so confirming at once still sends a
            // name.
            NewFolderName = MyTabs.NewFolderName;
            IsCreateFolderView = true;
        });
        // Cancel only leaves the create view. NewFolderName keeps its text until the next
        // NewFolderCommand resets it.
        CancelNewFolderCommand = new RelayCommand(() => IsCreateFolderView = false);
    }

    public FolderPickerViewModel(SyncEngine fileSync, ApplicationSettings appSettings)
        : this()
    {
        _fileSync = fileSync;
        ConfirmNewFolderCommand = new AsyncCommand(ConfirmNewFolderAsync);
        _sortOption = appSettings.Get(s => s.FolderSortOption);
    }

    public async Task InitializeAsync()
    {
        // Load folders
        Folders = await _fileSync.GetFolderViewModels(_sortOption, true);
    }

    private async Task ConfirmNewFolderAsync()
    {
        // A null result means nothing was created. The dialog stays open in create view and
        // SelectedFolder does not change.
        var newFolder = await _fileSync.CreateFolderAsync(NewFolderName);
        if (newFolder != null)
        {
            // The selected folder is a fresh view model with a DummyFolderActions host, not an
            // entry of Folders.
            SelectedFolder = new FolderViewModel(newFolder, new DummyFolderActions());
            RequestClose = true;
        }
    }
}
