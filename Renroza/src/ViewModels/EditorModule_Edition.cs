using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Services.Audio;
using Renroza.Services.Notification;
using Renroza.UndoRedo;

namespace Renroza.ViewModels;

/// <summary>
/// Editing of the tablature: every change runs through an undoable command of UndoRedo, kept on
/// the tablature's undo stack; plus the clipboard, the tempo, the nuance and the typed notes.
/// Changes are refused while the file cannot be edited or plays; changes of the bar structure
/// also need the right to edit the structure.
/// </summary>
public class EditorModule_Edition : TablatureEditorModule
{
    private readonly IDialogManager _dialogManager = null!;
    private readonly EditorClipboard _clipboard = null!;
    private readonly ToastManager _toastManager = null!;
    private readonly IAudioEngine _audioEngine = null!;
    private readonly ApplicationSettings _appSettings = null!;

    private ICommand _setVelocityCommand = null!;

    /// <summary>
    /// The text typed into the cell so far while it is only the start of a longer input (e.g. "1"
    /// before "10").
    /// </summary>
    private string _composition = string.Empty;

    public EditorModule_Edition()
    {
    }

    public EditorModule_Edition(IDialogManager dialogManager, EditorClipboard clipboard, ToastManager toastManager,
        IAudioEngine audioEngine, ApplicationSettings appSettings)
    {
        _dialogManager = dialogManager;
        _clipboard = clipboard;
        _toastManager = toastManager;
        _audioEngine = audioEngine;
        _appSettings = appSettings;
    }

    public override void Init(TablatureEditorViewModel editor)
    {
        Editor = editor;

        UndoCommand = EditorCommand(UndoAsync);
        RedoCommand = EditorCommand(RedoAsync);
        CopyBarsCommand = EditorCommand(CopyBars);
        CopyNotesCommand = EditorCommand(CopyNotes);
        CutBarsCommand = EditorCommand(CutBarsAsync);
        CutNotesCommand = EditorCommand(CutNotesAsync);
        PasteCommand = EditorCommand(PasteAsync);
        EditTempoCommand = EditorCommand(EditTempoAsync);
        RemoveTempoChangeCommand = EditorCommand(RemoveTempoChangeAsync);
        // The parameter tells whether to insert at the selected bar (true) or add at the end.
        AddBarCommand = EditorCommand(parameter => AddOrInsertBarAsync(parameter is true));
        InsertBarCommand = EditorCommand(() => AddOrInsertBarAsync(true));
        DeleteBarCommand = EditorCommand(DeleteBarAsync);
        ChangeNumberOfBeatsPerBarCommand = EditorCommand(ChangeNumberOfBeatsPerBarAsync);
        IncreaseBeatSubdivisionCommand = EditorCommand(() => ChangeBeatSubdivisionsAsync(true));
        DecreaseBeatSubdivisionCommand = EditorCommand(() => ChangeBeatSubdivisionsAsync(false));
        SplitCommand = EditorCommand(SplitAsync);
        TextInputCommand = EditorCommand(TextInputAsync);
        ResetCellCommand = EditorCommand(ResetCellAsync);
        PercussiveSoundCommand = EditorCommand(PercussiveSoundAsync);
        AddNoteEffectCommand = EditorCommand(AddNoteEffectAsync);
        GraceNoteCommand = EditorCommand(() => TryEditAsync(new UndoRedo.GraceNoteCommand()));
        FingerRollCommand = EditorCommand(() => TryEditAsync(new UndoRedo.FingerRollCommand()));
        LineBreakCommand = EditorCommand(() => TryEditAsync(new UndoRedo.LineBreakCommand()));
        EditAnnotationCommand = EditorCommand(EditAnnotationAsync);
        NoteFillColorCommand = EditorCommand(NoteFillColorAsync);
        ToggleNoteFillColorCommand = EditorCommand(() => TryEditAsync(new ToggleFillColorCommand { NewBackground = Editor.LastUsedFillColor.FillColor }));
        FindAndReplaceCommand = EditorCommand(FindAndReplaceAsync);
        SwapHandsCommand = EditorCommand(() => TryEditAsync(new UndoRedo.SwapHandsCommand()));

        _setVelocityCommand = EditorCommand(SetVelocityAsync);
        AddValueChangedHandler(nameof(NoteNuance), () => _setVelocityCommand.Execute(null));
    }

    #region Properties

    public bool CanUndo
    {
        get;
        set => Set(ref field, value);
    }

    public bool CanRedo
    {
        get;
        set => Set(ref field, value);
    }

    public bool CanPaste
    {
        get;
        set => Set(ref field, value);
    }

    /// <summary>
    /// The nuance shown for the selected note; choosing another one gives it to the selected notes.
    /// </summary>
    public NoteNuance NoteNuance
    {
        get;
        set => Set(ref field, value);
    } = null!;

    public bool CanRemoveTempoChange
    {
        get;
        set => Set(ref field, value);
    }

    /// <summary>
    /// True while the typed text is only the start of a longer input.
    /// </summary>
    public bool IsComposingInput
    {
        get;
        set => Set(ref field, value);
    }

    /// <summary>
    /// The tempo of the selected beat, as shown.
    /// </summary>
    public string Tempo
    {
        get;
        set => Set(ref field, value);
    } = string.Empty;

    #endregion

    #region Commands

    public ICommand UndoCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand RedoCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand CopyBarsCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand CopyNotesCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand CutBarsCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand CutNotesCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand PasteCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand EditTempoCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand RemoveTempoChangeCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand AddBarCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand InsertBarCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand DeleteBarCommand { get; protected set => Set(ref field, value); } = null!;
    /// <summary>
    /// The parameter is the new number of beats (an int or its text).
    /// </summary>
    public ICommand ChangeNumberOfBeatsPerBarCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand IncreaseBeatSubdivisionCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand DecreaseBeatSubdivisionCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand SplitCommand { get; protected set => Set(ref field, value); } = null!;
    /// <summary>
    /// The parameter is the typed text.
    /// </summary>
    public ICommand TextInputCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand ResetCellCommand { get; protected set => Set(ref field, value); } = null!;
    /// <summary>
    /// The parameter is the ENotation of the sound (or its name).
    /// </summary>
    public ICommand PercussiveSoundCommand { get; protected set => Set(ref field, value); } = null!;
    /// <summary>
    /// The parameter is the NoteEffect (or its name).
    /// </summary>
    public ICommand AddNoteEffectCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand GraceNoteCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand FingerRollCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand LineBreakCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand EditAnnotationCommand { get; protected set => Set(ref field, value); } = null!;
    /// <summary>
    /// The parameter is the FillColorViewModel chosen.
    /// </summary>
    public ICommand NoteFillColorCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand ToggleNoteFillColorCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand FindAndReplaceCommand { get; protected set => Set(ref field, value); } = null!;
    public ICommand SwapHandsCommand { get; protected set => Set(ref field, value); } = null!;

    #endregion

    #region Undo stack

    /// <summary>
    /// Runs the command under the editor lock. Only a command that changed something is kept for
    /// undo; it then marks the file dirty and selects what the command returned.
    /// </summary>
    public async Task<bool> TryExecuteAsync(UndoableCommand command)
    {
        TryExecuteResult result;
        await Editor.Lock.WaitAsync();
        try
        {
            result = command.TryExecute();
        }
        finally
        {
            Editor.Lock.Release();
        }

        if (!result.Success)
        {
            Focus();
            return false;
        }

        AddToUndoStack(command);
        MarkDirty();
        Editor.Select(result.Selection);
        Focus();
        return true;
    }

    /// <summary>
    /// A new change makes the undone ones impossible to redo.
    /// </summary>
    public void AddToUndoStack(UndoableCommand command)
    {
        Tablature.UndoStack.Push(command);
        Tablature.RedoStack.Clear();
        SetUndoRedoFlags();
    }

    public void SetUndoRedoFlags()
    {
        CanUndo = Tablature.UndoStack.Count > 0;
        CanRedo = Tablature.RedoStack.Count > 0;
    }

    private async Task UndoAsync()
    {
        if (!Editor.CanEffectivelyEdit || Tablature.UndoStack.Count == 0)
            return;

        Selection selection;
        await Editor.Lock.WaitAsync();
        try
        {
            var command = Tablature.UndoStack.Pop();
            selection = command.Unexecute();
            Tablature.RedoStack.Push(command);
        }
        finally
        {
            Editor.Lock.Release();
        }

        AfterUndoOrRedo(selection);
    }

    private async Task RedoAsync()
    {
        if (!Editor.CanEffectivelyEdit || Tablature.RedoStack.Count == 0)
            return;

        Selection selection;
        await Editor.Lock.WaitAsync();
        try
        {
            var command = Tablature.RedoStack.Pop();
            selection = command.Execute();
            Tablature.UndoStack.Push(command);
        }
        finally
        {
            Editor.Lock.Release();
        }

        AfterUndoOrRedo(selection);
    }

    private void AfterUndoOrRedo(Selection selection)
    {
        SetUndoRedoFlags();
        MarkDirty();
        Editor.Select(selection);
        Focus();
    }

    /// <summary>
    /// Runs a change made on the current selection, when the file can be edited now.
    /// </summary>
    private Task TryEditAsync(UndoableCommand command)
    {
        if (!Editor.CanEffectivelyEdit)
            return Task.CompletedTask;

        command.Selection = Selection;
        return TryExecuteAsync(command);
    }

    /// <summary>
    /// Changes of the bar structure also need the right to edit the structure (premium for some
    /// files).
    /// </summary>
    private Task TryEditStructureAsync(UndoableCommand command)
    {
        if (!Editor.CanEffectivelyEdit)
            return Task.CompletedTask;

        if (!CanEditStructure)
        {
            _toastManager.NeedPremium_Feature(false);
            return Task.CompletedTask;
        }

        return TryEditAsync(command);
    }

    #endregion

    #region Editor calls

    /// <summary>
    /// The clipboard is shared by the editors, so another one may have filled it meanwhile.
    /// </summary>
    public void Activate()
    {
        CanPaste = _clipboard.HasContent;
    }

    public void SetTempoAtSelectedBeat()
    {
        var beat = TempoTrack.GetBeat(SelectedBarIndex, SelectedBeatIndex);
        Tempo = ((int)Math.Round(beat.Tempo)).ToString();
        // The first beat's tempo is where every other beat starts from: it can be changed, not
        // removed.
        CanRemoveTempoChange = (SelectedBarIndex != 0 || SelectedBeatIndex != 0) &&
                               TempoTrack.FindVariation(SelectedBarIndex, SelectedBeatIndex) != null;
    }

    /// <summary>
    /// Shows the nuance of the selected note without giving it to the notes again.
    /// </summary>
    public void SetNuanceLevelSilently(int level)
    {
        SkipNextValueChanged(nameof(NoteNuance));
        NoteNuance = Editor.NoteNuances[level];
    }

    public Task IncreaseOrDecreaseNuanceAsync(bool increase)
    {
        return TryEditAsync(new IncreaseOrDecreaseVelocityCommand { Increase = increase });
    }

    public Task ChangeBeatSubdivisionsAsync(bool increase)
    {
        return TryEditStructureAsync(new ChangeBeatSubdivisionCommand { Increase = increase });
    }

    private Task SetVelocityAsync()
    {
        return TryEditAsync(new SetVelocityCommand { NewVelocity = NoteNuance.Level });
    }

    #endregion

    #region Notes

    /// <summary>
    /// A note played on the handpan view sounds, and is written into the selected cell when the
    /// file can be edited now.
    /// </summary>
    public Task WriteNoteAsync(HandpanNoteViewModel note)
    {
        return WriteNotationAsync(note.GetNotation());
    }

    private Task PercussiveSoundAsync(object? parameter)
    {
        ENotation? notation = parameter switch
        {
            ENotation value => value,
            string name when Enum.TryParse(name, out ENotation value) => value,
            _ => null
        };

        // A sound the track's handpan cannot make (e.g. a ding sound without a ding) is ignored.
        if (notation == null || SelectedTrack == null || !SelectedTrack.IsValidNotation(notation.Value))
            return Task.CompletedTask;

        return WriteNotationAsync(notation.Value);
    }

    private Task WriteNotationAsync(ENotation notation)
    {
        if (SelectedTrack == null)
            return Task.CompletedTask;

        if (SelectedTrack.NotationToSampleName.TryGetValue(notation, out var sampleName))
            _audioEngine.Play(sampleName, volume: 0.7f);

        return TryEditAsync(new WriteNoteCommand { NewNotation = notation });
    }

    /// <summary>
    /// Typed text is read through the track's input map: a complete input writes its notation, the
    /// start of a longer input shows the typed text in the cell until the next key. Keys that
    /// continue no input start over.
    /// </summary>
    private async Task TextInputAsync(object? parameter)
    {
        if (parameter is not string text || string.IsNullOrEmpty(text) || SelectedTrack == null || !Editor.CanEffectivelyEdit)
            return;

        var inputMap = SelectedTrack.TextInputToNotation;
        bool StartsAnInput(string value) => inputMap.Keys.Any(key => key.StartsWith(value, StringComparison.Ordinal));

        var input = IsComposingInput && StartsAnInput(_composition + text) ? _composition + text : text;
        if (!StartsAnInput(input))
        {
            EndInputCompositionWindow();
            return;
        }

        var composing = inputMap.Keys.Any(key => key.Length > input.Length && key.StartsWith(input, StringComparison.Ordinal));

        if (inputMap.TryGetValue(input, out var notation) && notation != null)
        {
            await WriteNotationAsync(notation.Value);
        }
        else
        {
            Tablature.Redraw(SelectedNote, false, input);
        }

        // Writing the note selects the cell again, which ends the composition: it goes on here.
        _composition = composing ? input : string.Empty;
        IsComposingInput = composing;
    }

    /// <summary>
    /// Ends the typed input on the selected cell; text shown for an incomplete input is cleared.
    /// </summary>
    public void EndInputCompositionWindow()
    {
        if (!IsComposingInput)
            return;

        IsComposingInput = false;
        _composition = string.Empty;
        Tablature.Redraw(SelectedNote);
    }

    private Task ResetCellAsync()
    {
        // A single cell is erased through the single-note command, a range through the multi-note
        // one.
        return Selection.IsSingleCell
            ? TryEditAsync(new EraseNoteCommand_Single())
            : TryEditAsync(new EraseNoteCommand());
    }

    private Task AddNoteEffectAsync(object? parameter)
    {
        NoteEffect? effect = parameter switch
        {
            NoteEffect value => value,
            string name when Enum.TryParse(name, out NoteEffect value) => value,
            _ => null
        };

        if (effect == null)
            return Task.CompletedTask;

        return TryEditAsync(new NoteEffectCommand { NewEffect = effect.Value });
    }

    private Task NoteFillColorAsync(object? parameter)
    {
        if (parameter is not FillColorViewModel fillColor || !Editor.CanEffectivelyEdit)
            return Task.CompletedTask;

        // The colour chosen last is the one the fill key applies, also in the next editors.
        Editor.LastUsedFillColor = fillColor;
        _appSettings.Set(s => s.DefaultFillColor, fillColor.FillColor);
        return TryEditAsync(new ChangeFillColorCommand { NewBackground = fillColor.FillColor });
    }

    private async Task EditAnnotationAsync()
    {
        if (!Editor.CanEffectivelyEdit)
            return;

        var current = SelectedSubdivision!.Annotation;
        var content = new AnnotationViewModel(current);
        var dialog = new DialogViewModel
        {
            Title = string.IsNullOrEmpty(current) ? Localization.Editor.Annotation_Title_Add : Localization.Editor.Annotation_Title_Edit,
            Content = content
        };

        if (!await _dialogManager.ShowAsync(dialog))
        {
            Focus();
            return;
        }

        // Blank text removes the annotation.
        var annotation = string.IsNullOrWhiteSpace(content.Annotation) ? null : content.Annotation.Trim();
        await TryEditAsync(new AnnotationCommand { NewAnnotation = annotation! });
    }

    private async Task FindAndReplaceAsync()
    {
        if (!Editor.CanEffectivelyEdit || SelectedTrack == null)
            return;

        var content = new FindAndReplaceViewModel(SelectedTrack, Selection.IsMultiSelection);
        var dialog = new DialogViewModel
        {
            Title = Localization.Editor.ContextMenu_FindAndReplace,
            Content = content
        };

        if (!await _dialogManager.ShowAsync(dialog))
        {
            Focus();
            return;
        }

        // A note listed twice is replaced as its last row says.
        var notesToReplace = new Dictionary<ENotation, ENotation>();
        foreach (var item in content.Items)
            notesToReplace[item.NoteToFind()] = item.ReplaceBy();

        await TryEditAsync(new UndoRedo.FindAndReplaceCommand
        {
            SearchInWholeTablature = content.SearchInWholeTablature,
            NotesToReplace = notesToReplace
        });
    }

    #endregion

    #region Clipboard

    /// <summary>
    /// Nothing is copied out of a file that cannot be edited.
    /// </summary>
    private void CopyBars()
    {
        if (IsReadOnly || SelectedTrack == null)
            return;

        _clipboard.CopyBars(SelectedTrack.IterateBars(Selection.FromBarIndex, Selection.ToBarIndex));
        CanPaste = true;
        Focus();
    }

    /// <summary>
    /// Copies the whole columns (beat subdivisions) under the selection.
    /// </summary>
    private void CopyNotes()
    {
        if (IsReadOnly || SelectedTrack == null)
            return;

        _clipboard.CopySubdivisions(SelectedTrack.IterateBeatSubdivisions(Selection.FromSubdivisionIndex, Selection.ToSubdivisionIndex));
        CanPaste = true;
        Focus();
    }

    /// <summary>
    /// Copies the bars, then erases their notes; the bars themselves stay.
    /// </summary>
    private Task CutBarsAsync()
    {
        if (!Editor.CanEffectivelyEdit || SelectedTrack == null)
            return Task.CompletedTask;

        CopyBars();
        var fromSubdivisionIndex = SelectedTrack.Bars[Selection.FromBarIndex].FirstSubdivisionIndex;
        var toSubdivisionIndex = SelectedTrack.Bars[Selection.ToBarIndex].LastSubdivisionIndex;
        var command = new EraseNoteCommand
        {
            Selection = new Selection(SelectedTrack, SelectedSubdivisionIndex, SelectedNoteIndex,
                fromSubdivisionIndex, toSubdivisionIndex, 0, 3)
        };
        return TryExecuteAsync(command);
    }

    private Task CutNotesAsync()
    {
        if (!Editor.CanEffectivelyEdit)
            return Task.CompletedTask;

        CopyNotes();
        return TryEditAsync(new EraseNoteCommand());
    }

    /// <summary>
    /// Bars are pasted from the selected bar on, notes from the selected cell on; both may add bars
    /// at the end.
    /// </summary>
    private Task PasteAsync()
    {
        if (_clipboard.HasBars)
            return TryEditStructureAsync(new PasteBarCommand { BarsToPaste = _clipboard.GetBars()! });

        if (_clipboard.HasSubdivisions)
            return TryEditAsync(new PasteSubdivisionCommand { SubdivisionsToPaste = _clipboard.GetSubdivisions()! });

        return Task.CompletedTask;
    }

    #endregion

    #region Bars and beats

    private Task AddOrInsertBarAsync(bool insert)
    {
        return TryEditStructureAsync(new AddOrInsertBarCommand { Insert = insert });
    }

    /// <summary>
    /// Deletes the bars under the selection; a tablature keeps one bar at least.
    /// </summary>
    private Task DeleteBarAsync()
    {
        return TryEditStructureAsync(new UndoRedo.DeleteBarCommand());
    }

    private Task ChangeNumberOfBeatsPerBarAsync(object? parameter)
    {
        int? numberOfBeats = parameter switch
        {
            int value => value,
            string text when int.TryParse(text, out var value) => value,
            _ => null
        };

        if (numberOfBeats == null)
            return Task.CompletedTask;

        return TryEditStructureAsync(new ChangeNumberOfBeatsCommand { NewNumberOfBeats = numberOfBeats.Value });
    }

    private Task SplitAsync()
    {
        return TryEditStructureAsync(new SplitSubdivisionCommand());
    }

    #endregion

    #region Tempo

    /// <summary>
    /// Opens the tempo dialog on the selected beat, filled with the variation that starts there or
    /// with the beat's tempo.
    /// </summary>
    private async Task EditTempoAsync()
    {
        if (!Editor.CanEffectivelyEdit || SelectedSubdivision == null)
            return;

        var tempo = ((int)Math.Round(TempoTrack.GetBeat(SelectedBarIndex, SelectedBeatIndex).Tempo)).ToString();
        var variation = TempoTrack.FindVariation(SelectedBarIndex, SelectedBeatIndex);
        var content = new EditTempoViewModel
        {
            MaxDurationLimit = GetBeatsAfterSelectedBeat(),
            ShowRemoveOption = CanRemoveTempoChange
        };

        if (variation is { IsTransition: true })
        {
            content.StartValue = ((int)Math.Round(variation.Tempo)).ToString();
            content.TargetValue = ((int)Math.Round(variation.FinalTempo)).ToString();
            content.TransitionDuration = variation.Duration.ToString();
            content.Transition = true;
        }
        else
        {
            content.StartValue = tempo;
            content.TargetValue = tempo;
            content.ImmediateValue = tempo;
            content.Immediate = true;
        }

        var dialog = new DialogViewModel
        {
            Title = Localization.Editor.Tempo_DialogTitle,
            Content = content
        };

        if (!await _dialogManager.ShowAsync(dialog))
        {
            Focus();
            return;
        }

        UndoableCommand command;
        if (content.Remove)
            command = new RemoveTempoVariationCommand();
        else if (content.Transition)
            command = new TransitionTempoVariationCommand
            {
                FromTempo = content.GetStartTempoValue(),
                ToTempo = content.GetTargetTempoValue(),
                Duration = content.GetDuration()
            };
        else
            command = new ImmediateTempoVariationCommand { Tempo = content.GetImmediateTempoValue() };

        await TryEditAsync(command);
    }

    private Task RemoveTempoChangeAsync()
    {
        return TryEditAsync(new RemoveTempoVariationCommand());
    }

    /// <summary>
    /// The longest transition from the selected beat ends on the last beat of the tablature.
    /// </summary>
    private int GetBeatsAfterSelectedBeat()
    {
        var beats = TempoTrack.GetNumberOfBeatsInBar(SelectedBarIndex) - SelectedBeatIndex - 1;
        for (var barIndex = SelectedBarIndex + 1; barIndex < TempoTrack.BarsCount; barIndex++)
            beats += TempoTrack.GetNumberOfBeatsInBar(barIndex);
        return beats;
    }

    #endregion
}
