/*
 * Base for editor sub-modules that reach all editor state through one Editor reference: the
 * protected shortcuts read live from it, the EditorCommand helpers build commands bound to it, and
 * focus, dirty marking and undo go through it. Replacing Editor re-raises change notifications for
 * every shortcut, since none stores a value of its own. Subclasses receive the editor through Init
 * and may release resources by overriding Dispose.
 */
using System;
using System.Threading.Tasks;
using Renroza.UndoRedo;

namespace Renroza.ViewModels;

public abstract class TablatureEditorModule : BaseViewModel
{
    public abstract void Init(TablatureEditorViewModel editor);

    public TablatureEditorViewModel Editor
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            // Every shortcut below derives from Editor, so each must be announced here or bindings
            // to them would keep showing the old editor's values.
            OnPropertyChanged(nameof(IsReadOnly));
            OnPropertyChanged(nameof(CanEditStructure));
            OnPropertyChanged(nameof(FileInfo));
            OnPropertyChanged(nameof(Tablature));
            OnPropertyChanged(nameof(TempoTrack));
            OnPropertyChanged(nameof(Selection));
            OnPropertyChanged(nameof(SelectedTrack));
            OnPropertyChanged(nameof(SelectedBar));
            OnPropertyChanged(nameof(SelectedSubdivision));
            OnPropertyChanged(nameof(SelectedBeatIndex));
            OnPropertyChanged(nameof(SelectedNote));
            OnPropertyChanged(nameof(SelectedBarIndex));
            OnPropertyChanged(nameof(SelectedSubdivisionIndex));
            OnPropertyChanged(nameof(SelectedNoteIndex));
            OnPropertyChanged(nameof(Editor));
        }
    }

    protected bool IsReadOnly => !Editor.FileInfo.CanEdit;
    protected bool CanEditStructure => Editor.FileInfo.CanEditStructure;
    protected OpenFileInfo FileInfo => Editor.FileInfo;
    protected TablatureViewModel Tablature => Editor.Tablature;
    protected TempoTrack TempoTrack => Editor.Tablature.TempoTrack;
    protected Selection Selection => Editor.Selection;
    protected TrackViewModel? SelectedTrack => Editor.SelectedTrack;
    protected Bar? SelectedBar => Editor.SelectedBar;
    protected SplitSubdivision? SelectedSubdivision => Editor.SelectedSubdivision;
    protected TablatureNote? SelectedNote => Editor.SelectedNote;
    protected int SelectedBarIndex => Editor.SelectedBarIndex;
    /// <summary>
    /// Requires a selected subdivision; with none, the null-forgiving access throws a
    /// NullReferenceException rather than returning a default index.
    /// </summary>
    protected int SelectedBeatIndex => SelectedSubdivision!.BeatIndex;
    protected int SelectedSubdivisionIndex => Editor.SelectedSubdivisionIndex;
    protected int SelectedNoteIndex => Editor.SelectedNoteIndex;

    /// <summary>
    /// Each overload passes whatever Editor holds at the moment of the call, null included, so
    /// commands built before Editor is assigned get no editor.
    /// </summary>
    protected EditorCommand EditorCommand(Func<Task> execute) => new(execute, Editor);
    protected EditorCommand EditorCommand(Func<object?, Task> execute) => new(execute, Editor);
    protected EditorCommand EditorCommand(Action<object?> execute) => new(execute, Editor);
    protected EditorCommand EditorCommand(Action execute) => new(execute, Editor);
    protected EditorCommand<T> EditorCommand<T>(Action<T> execute) => new(execute, Editor);

    protected void Focus() => Editor.Focus();

    protected void MarkDirty() => Editor.MarkDirty();

    /// <summary>
    /// Pushes the command onto the undo history kept by Editor.Edition.
    /// </summary>
    protected void AddToUndoStack(UndoableCommand command) => Editor.Edition.AddToUndoStack(command);

    public virtual void Dispose()
    {
    }
}
