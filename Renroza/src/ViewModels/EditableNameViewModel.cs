using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels;

/// <summary>
/// A name that can be renamed in place (the EditableName control). RenameCommand starts
/// renaming; the control confirms with the typed text or cancels. A confirmed rename is first
/// offered to the validator, if any (which may refuse it), then applied, then reported through
/// the renamed callback. ChangeName sets the name from code without either.
/// </summary>
public class EditableNameViewModel : BaseViewModel
{
    private Func<Task>? _onRenamed;
    private Func<string, Task<bool>>? _canRename;

    public EditableNameViewModel()
    {
        RenameCommand = new RelayCommand(() => IsRenaming = true);
        ConfirmRenameCommand = new AsyncCommand(async parameter => await ConfirmRenameAsync(parameter as string), false);
        CancelRenameCommand = new RelayCommand(() => IsRenaming = false);
    }

    public EditableNameViewModel(string name, Func<Task>? onRenamed = null) : this()
    {
        InitName(name, onRenamed);
    }

    private string _name = "";
    public string Name
    {
        get => _name;
        set => Set(ref _name, value);
    }

    private bool _isRenaming;
    public bool IsRenaming
    {
        get => _isRenaming;
        set => Set(ref _isRenaming, value);
    }

    private ICommand _renameCommand;
    public ICommand RenameCommand
    {
        get => _renameCommand;
        protected set => Set(ref _renameCommand, value);
    }

    public ICommand ConfirmRenameCommand { get; }

    public ICommand CancelRenameCommand { get; }

    protected void InitName(string name, Func<Task>? onRenamed = null, Func<string, Task<bool>>? canRename = null)
    {
        Name = name;
        _onRenamed = onRenamed;
        _canRename = canRename;
    }

    public void ChangeName(string name)
    {
        Name = name;
    }

    private async Task ConfirmRenameAsync(string? text)
    {
        // Enter and the focus loss that follows both confirm; only the first one renames.
        if (!IsRenaming)
            return;
        IsRenaming = false;

        string newName = text?.Trim() ?? "";
        if (newName.Length == 0 || newName == Name)
            return;

        if (_canRename != null && !await _canRename(newName))
            return;

        Name = newName;
        if (_onRenamed != null)
            await _onRenamed();
    }
}
