/*
 * Carries the text drawn for a notation, a main string with an optional subscript, along with the
 * arguments of a handpan animation update request. The note-name variant builds its text from a
 * music note and the editor settings' naming convention and can rebuild it later. The percussive
 * variant keeps fixed text.
 */
using System;
using System.Collections.Generic;
using Renroza.Core;
using Renroza.Services;

namespace Renroza.ViewModels;

/// <summary>
/// Each constructor fills one field: a single subdivision, a list of indices, or a start index. The
/// other fields stay null or zero.
/// </summary>
public class UpdateHandpanAnimationRequestArgs : EventArgs
{
    public SplitSubdivision? UpdateSingleSubdivision;
    public List<int>? SubdivisionIndexToUpdate;
    public int UpdateFrom;

    public UpdateHandpanAnimationRequestArgs(SplitSubdivision subdivision)
    {
        UpdateSingleSubdivision = subdivision;
    }

    public UpdateHandpanAnimationRequestArgs(List<int> indexToUpdate)
    {
        SubdivisionIndexToUpdate = indexToUpdate;
    }

    public UpdateHandpanAnimationRequestArgs(int updateFrom)
    {
        UpdateFrom = updateFrom;
    }
}

public class VisualNotation
{
    public string? Main;
    public string? Subscript;

    public VisualNotation(string main)
    {
        Main = main;
        Subscript = null;
    }

    public VisualNotation()
    {
    }
}

public class NoteNameVisualNotation : VisualNotation
{
    private MusicNote? _musicNote = null;

    public NoteNameVisualNotation(MusicNote musicNote)
    {
        _musicNote = musicNote;
        UpdateNoteName();
    }

    public NoteNameVisualNotation(string percussiveSoundNotation)
    {
        _musicNote = null;
        Main = percussiveSoundNotation;
        Subscript = null;
    }

    /// <summary>
    /// Does nothing for percussive notations. Otherwise Main becomes the note name in the current
    /// convention and Subscript the octave number.
    /// </summary>
    public void UpdateNoteName()
    {
        if (_musicNote != null)
        {
            Main = MusicStatics.GetNoteDisplayName(_musicNote.Note, IoC.Get<EditorSettingsViewModel>().NoteNameConvention);
            Subscript = _musicNote.Octave.ToString();
        }
    }
}
