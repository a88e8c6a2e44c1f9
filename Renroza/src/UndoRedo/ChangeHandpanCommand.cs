using System.Collections.Generic;
using Renroza.UndoRedo;

namespace Renroza.ViewModels;

/// <summary>
/// Puts another handpan on the selected track and moves its notes with the transposer; undo puts
/// the former handpan, name and notes back.
/// </summary>
public class ChangeHandpanCommand : UndoableCommand
{
    public HandpanViewModel PreviousHandpan;
    public string PreviousTrackName;
    public HandpanViewModel NewHandpan;
    public string NewTrackName;
    public Transposer Transposer;
    public EditorModule_Track TrackManager;

    private readonly List<NoteSnapshot> _snapshots = new();

    public override TryExecuteResult TryExecute()
    {
        // Only cells with a note or a desired note can be changed by the transposer.
        foreach (var subdivision in Track.Subdivisions)
        {
            foreach (var note in subdivision.Notes)
            {
                if (note.HasNoteOrDesiredNote())
                {
                    _snapshots.Add(note.Snapshot());
                }
            }
        }
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        TrackManager.UpdateTrackHandpan(Track, NewHandpan, NewTrackName);
        Transposer.Transpose(Track);
        return Update();
    }

    /// <summary>
    /// The former handpan comes back first, so the restored notations are valid on the track.
    /// </summary>
    public override Selection Unexecute()
    {
        TrackManager.UpdateTrackHandpan(Track, PreviousHandpan, PreviousTrackName);
        foreach (var snapshot in _snapshots)
        {
            Track.Subdivisions[snapshot.SubdivisionIndex][snapshot.NoteIndex].Restore(snapshot);
        }
        return Update();
    }

    private Selection Update()
    {
        Tablature.InvalidateNotesVisual();
        UpdateVisualLayout();
        return Selection;
    }
}
