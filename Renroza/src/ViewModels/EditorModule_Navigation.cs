/*
 * Moves the editor's caret and range selection across a tablature track in response to bound
 * commands. Init stores the editor and wraps each handler in an EditorCommand, so it must run
 * before any command property is non-null. The plain navigation handlers call
 * Editor.SelectInCurrentTrack with a new subdivision and note row. The ShiftAndDrag handlers build
 * a new selection from the current Selection's subdivision and note bounds and pass it to
 * Editor.Select. Bar and section positions are read from TempoTrack and mapped to the same bar
 * index in SelectedTrack, and moving past the end asks the edition module's AddBarCommand for a
 * new bar.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Renroza.ViewModels;

public class EditorModule_Navigation : TablatureEditorModule
{
    public EditorModule_Navigation()
    {
    }

    public override void Init( TablatureEditorViewModel editor )
    {
        Editor = editor;

        NavigateLeftCommand = EditorCommand(NavigateLeft);
        NavigateRightCommand = EditorCommand(NavigateRight);
        NavigateUpCommand = EditorCommand(NavigateUp);
        NavigateDownCommand = EditorCommand(NavigateDown);

        SelectLastColumnCommand = EditorCommand(NavigateToTablatureEnd);
        SelectFirstColumnCommand = EditorCommand(NavigateToTablatureStart);

        SelectNextBarCommand = EditorCommand(SelectNextBar);
        SelectPreviousBarCommand = EditorCommand(SelectPreviousBar);

        GoToNextSectionCommand = EditorCommand(GoToNextSection);
        GoToPreviousSectionCommand = EditorCommand(GoToPreviousSection);

        // These commands take a parameter; the ShiftAndDrag handlers ignore any parameter that is
        // not a bool.
        ShiftAndDragLeftCommand = EditorCommand<object>(ShiftAndDragLeft);
        ShiftAndDragRightCommand = EditorCommand<object>(ShiftAndDragRight);
        ShiftAndDragDownCommand = EditorCommand<object>(ShiftAndDragDown);
        ShiftAndDragUpCommand = EditorCommand<object>(ShiftAndDragUp);

        MoveLeftCommand = EditorCommand<object>(MoveLeft);
        MoveRightCommand = EditorCommand<object>(MoveRight);
        MoveUpCommand = EditorCommand<object>(MoveUp);
        MoveDownCommand = EditorCommand<object>(MoveDown);
    }

    /// <summary>
    /// Every command property uses this pattern: a protected setter that skips an identical
    /// instance and raises PropertyChanged, so bindings made before Init see the command once it is
    /// assigned.
    /// </summary>
    public ICommand NavigateRightCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand NavigateLeftCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand NavigateDownCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand NavigateUpCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand SelectLastColumnCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand SelectFirstColumnCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand SelectNextBarCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand SelectPreviousBarCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand GoToNextSectionCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand GoToPreviousSectionCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ShiftAndDragLeftCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ShiftAndDragRightCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ShiftAndDragDownCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand ShiftAndDragUpCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand MoveLeftCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand MoveRightCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand MoveUpCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand MoveDownCommand
    {
        get;
        protected set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public void NavigateLeft()
    {
        // The first subdivision is a hard stop; nothing wraps to an earlier position.
        if (SelectedSubdivisionIndex == 0) return;
        Editor.SelectInCurrentTrack(SelectedSubdivisionIndex - 1, SelectedNoteIndex);
    }

    public void NavigateRight()
    {
        // At the last subdivision a bar is appended instead of moving, and this method does not
        // itself change the selection afterwards.
        if (SelectedSubdivisionIndex + 1 >= SelectedTrack.Subdivisions.Count)
        {
            AddBar();
            return;
        }

        Editor.SelectInCurrentTrack(SelectedSubdivisionIndex + 1, SelectedNoteIndex);
    }

    public void NavigateDown()
    {
        // Note rows run 0 to 3; moving down from row 3 wraps to row 0, and NavigateUp wraps the
        // other way.
        if (SelectedNoteIndex < 3)
        {
            Editor.SelectInCurrentTrack(SelectedSubdivisionIndex, SelectedNoteIndex + 1);
        }
        else
        {
            Editor.SelectInCurrentTrack(SelectedSubdivisionIndex, 0);
        }
    }

    public void NavigateUp()
    {
        if (SelectedNoteIndex > 0)
        {
            Editor.SelectInCurrentTrack(SelectedSubdivisionIndex, SelectedNoteIndex - 1);
        }
        else
        {
            Editor.SelectInCurrentTrack(SelectedSubdivisionIndex, 3);
        }
    }

    public void SelectNextBar()
    {
        // The bar count comes from the tempo track while the target bar is looked up in
        // SelectedTrack, so both are expected to hold the same bars.
        if (SelectedBarIndex + 1 >= TempoTrack.BarsCount)
        {
            AddBar();
            return;
        }

        Editor.SelectInCurrentTrack(SelectedTrack.Bars[SelectedBarIndex + 1].FirstSubdivisionIndex,
            SelectedNoteIndex);
    }

    public void SelectPreviousBar()
    {
        // At subdivision 0 there is no earlier bar, so nothing changes.
        if (SelectedSubdivisionIndex == 0) return;
        Editor.SelectInCurrentTrack(PreviousBarFirstSubdivisionIndex(),
            SelectedNoteIndex);
    }

    public void NavigateToTablatureStart()
    {
        // Only this jump asks the view to align the target with the viewport start; the jump to
        // the end uses the default scrolling.
        Editor.SelectInCurrentTrack(0, SelectedNoteIndex, ScrollBehavior.ViewportStart);
    }

    public void NavigateToTablatureEnd()
    {
        // Enumerable.Last throws if the selected track has no subdivisions.
        Editor.SelectInCurrentTrack(SelectedTrack.Subdivisions.Last().Index,
            SelectedNoteIndex);
    }

    public void GoToNextSection()
    {
        // Scans tempo bars after the current one and selects the first subdivision of the first
        // bar that has a section; if none is found, the selection stays put.
        for (int i = SelectedBarIndex + 1; i < TempoTrack.Bars.Count; i++)
        {
            TempoBar bar = TempoTrack.Bars[i];

            if (!bar.HasSection()) continue;

            Editor.SelectInCurrentTrack(GetFirstSubdivisionIndex(i), SelectedNoteIndex, ScrollBehavior.ViewportStart);

            break;
        }
    }

    public void GoToPreviousSection()
    {
        // The same search runs backward from the bar before the current one, so a section on the
        // current bar is skipped.
        for (int i = SelectedBarIndex - 1; i >= 0; i--)
        {
            TempoBar bar = TempoTrack.Bars[i];

            if (!bar.HasSection()) continue;

            Editor.SelectInCurrentTrack(GetFirstSubdivisionIndex(i), SelectedNoteIndex, ScrollBehavior.ViewportStart);

            break;
        }
    }

    public void MoveLeft( object parameter )
    {
    }

    public void MoveRight( object parameter )
    {
    }

    public void MoveDown( object parameter )
    {
    }

    public void MoveUp( object parameter )
    {
    }

    public void ShiftAndDragLeft( object parameter )
    {
        // The bool tells whether Shift was held; with it the caret jumps by bar instead of by one
        // subdivision.
        if (parameter is not bool shift) return;

        if (SelectedSubdivisionIndex == 0) return;

        // These start as the current range and are adjusted below.
        int fromIndex = Selection.FromSubdivisionIndex;
        int toIndex = Selection.ToSubdivisionIndex;

        int indexToAdd = SelectedSubdivisionIndex - 1;

        if (shift)
        {
            // When growing leftward from the range start, or when the range lies inside one bar,
            // the caret jumps to the first subdivision of the current or previous bar. Otherwise
            // the range end is pulled back to the last subdivision of the previous bar.
            if (SelectedSubdivisionIndex == Selection.FromSubdivisionIndex ||
                Selection.FromBarIndex == Selection.ToBarIndex)
            {
                indexToAdd = PreviousBarFirstSubdivisionIndex();
            }
            else
            {
                indexToAdd = SelectedTrack.Bars[Math.Max(0, SelectedBarIndex - 1)].LastSubdivisionIndex;
            }
        }

        // A caret on the range start extends the start. Otherwise the caret is at the end: if the
        // new index passes the start, the range flips; if not, the end shrinks. Example: range
        // 4..6 with the caret at 6 becomes 4..5, and range 4..4 with the caret at 4 becomes 3..4.
        if (SelectedSubdivisionIndex == Selection.FromSubdivisionIndex)
        {
            fromIndex = indexToAdd;
        }
        else
        {
            if (indexToAdd < Selection.FromSubdivisionIndex)
            {
                toIndex = fromIndex;
                fromIndex = indexToAdd;
            }
            else
            {
                toIndex = indexToAdd;
            }
        }

        // The note-row range is carried over unchanged; only the subdivision range and the caret
        // move.
        Editor.Select(new (SelectedTrack, indexToAdd, SelectedNoteIndex, fromIndex, toIndex,
            Selection.FromNoteIndex, Selection.ToNoteIndex));
    }

    public void ShiftAndDragRight( object parameter )
    {
        if (parameter is not bool shift) return;

        int indexToAdd = SelectedSubdivisionIndex + 1;

        int fromIndex = Selection.FromSubdivisionIndex;
        int toIndex = Selection.ToSubdivisionIndex;

        int newNoteIndex = SelectedNoteIndex;

        int fromNoteIndex = Selection.FromNoteIndex;
        int toNoteIndex = Selection.ToNoteIndex;

        if (shift)
        {
            // This mirrors ShiftAndDragLeft. Growing from the range end, or within one bar, jumps
            // to the current bar's last subdivision, or to the next bar's last one if the caret
            // already sits there. Otherwise the range start moves forward to the next bar's first
            // subdivision, clamped to the last bar.
            if (SelectedSubdivisionIndex == Selection.ToSubdivisionIndex ||
                Selection.FromBarIndex == Selection.ToBarIndex)
            {
                indexToAdd = SelectedBar.LastSubdivisionIndex;

                if (SelectedSubdivisionIndex == indexToAdd && SelectedBarIndex + 1 < TempoTrack.BarsCount)
                {
                    indexToAdd = SelectedTrack.Bars[SelectedBarIndex + 1].LastSubdivisionIndex;
                }
            }
            else
            {
                indexToAdd = SelectedTrack.Bars[Math.Min(TempoTrack.BarsCount - 1, SelectedBarIndex + 1)]
                    .FirstSubdivisionIndex;
            }
        }

        // Example without Shift: range 4..6 with the caret at 6 becomes 4..7. The caret at 4 of
        // range 4..6 gives 5..6. The caret at 4 of range 4..4 also counts as the end and gives
        // 4..5.
        if (SelectedSubdivisionIndex == Selection.ToSubdivisionIndex)
        {
            toIndex = indexToAdd;
        }
        else
        {
            if (indexToAdd > toIndex)
            {
                fromIndex = toIndex;
                toIndex = indexToAdd;
            }
            else
            {
                fromIndex = indexToAdd;
            }
        }

        // Without Shift at the track's last subdivision the new index is one past the end, so a
        // bar is requested before that index is selected.
        if (indexToAdd >= SelectedTrack.Subdivisions.Count) AddBar();

        Editor.Select(new (SelectedTrack, indexToAdd, newNoteIndex, fromIndex, toIndex, fromNoteIndex,
            toNoteIndex));
    }

    public void ShiftAndDragUp( object parameter )
    {
        // The bool chooses between spanning all four note rows and stepping one row.
        if (parameter is not bool isFullVerticalSelection) return;

        if (isFullVerticalSelection)
        {
            // All rows 0 to 3 become selected with the caret on row 0, and the subdivision range
            // is kept.
            Editor.Select(new (SelectedTrack, SelectedSubdivisionIndex, 0, Selection.FromSubdivisionIndex,
                Selection.ToSubdivisionIndex, 0, 3));
        }
        else
        {
            if (SelectedNoteIndex == 0) return;

            int indexToAdd = SelectedNoteIndex - 1;

            int fromIndex = Selection.FromNoteIndex;
            int toIndex = Selection.ToNoteIndex;

            // A caret on the top row of the range extends it upward; otherwise the bottom row
            // shrinks. Example: rows 1..2 with the caret on 2 become 1..1, and rows 2..2 with the
            // caret on 2 become 1..2.
            if (SelectedNoteIndex == Selection.FromNoteIndex)
            {
                fromIndex = indexToAdd;
            }
            else
            {
                toIndex = indexToAdd;
            }

            Editor.Select(new (SelectedTrack, SelectedSubdivisionIndex, indexToAdd, Selection.FromSubdivisionIndex,
                Selection.ToSubdivisionIndex, fromIndex, toIndex));
        }
    }

    public void ShiftAndDragDown( object parameter )
    {
        if (parameter is not bool isFullVerticalSelection) return;

        if (isFullVerticalSelection)
        {
            // The same full-row span as ShiftAndDragUp, but with the caret on the bottom row 3.
            Editor.Select(new (SelectedTrack, SelectedSubdivisionIndex, 3, Selection.FromSubdivisionIndex,
                Selection.ToSubdivisionIndex, 0, 3));
        }
        else
        {
            // Row 3 is the last row, so there is nothing below it.
            if (SelectedNoteIndex == 3) return;

            int indexToAdd = SelectedNoteIndex + 1;

            int fromIndex = Selection.FromNoteIndex;
            int toIndex = Selection.ToNoteIndex;

            // A caret on the bottom row of the range extends it downward; otherwise the top row
            // shrinks. Example: rows 1..2 with the caret on 1 become 2..2, and rows 2..2 with the
            // caret on 2 become 2..3.
            if (SelectedNoteIndex == Selection.ToNoteIndex)
            {
                toIndex = indexToAdd;
            }
            else
            {
                fromIndex = indexToAdd;
            }

            Editor.Select(new (SelectedTrack, SelectedSubdivisionIndex, indexToAdd, Selection.FromSubdivisionIndex,
                Selection.ToSubdivisionIndex, fromIndex, toIndex));
        }
    }

    private void AddBar()
    {
        // Routes through the edition module's AddBarCommand instead of changing the track here.
        Editor.Edition.AddBarCommand.Execute(false);
    }

    /// <summary>
    /// Maps a tempo-bar index to the selected track's bar with the same index.
    /// </summary>
    private int GetFirstSubdivisionIndex( int barIndex )
    {
        return SelectedTrack.Bars[barIndex].FirstSubdivisionIndex;
    }

    /// <summary>
    /// Returns the start of the current bar, or the start of the previous bar when the caret
    /// already sits on a bar's first subdivision. Example: with bar 2 covering subdivisions 8 to
    /// 11, caret 10 gives 8, and caret 8 gives bar 1's first subdivision.
    /// </summary>
    private int PreviousBarFirstSubdivisionIndex()
    {
        if (SelectedSubdivisionIndex == 0) return 0;

        if (SelectedSubdivision.IsBarFirstSubdivision)
        {
            // Math.Max keeps bar 0 from looking up bar -1.
            return SelectedTrack.Bars[Math.Max(0, SelectedBarIndex - 1)].FirstSubdivisionIndex;
        }

        return SelectedBar.FirstSubdivisionIndex;
    }
}
