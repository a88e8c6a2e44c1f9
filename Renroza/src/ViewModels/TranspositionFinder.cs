using System;
using System.Linq;
using System.Collections.Generic;
using Renroza.Core;

namespace Renroza.ViewModels;


/// <summary>
/// Holds either a new notation or a desired note. The note constructor also sets the notation to
/// None, so the tablature note keeps only the desired note.
/// </summary>
public class NoteTranspositionResult
{
    public ENotation NewNotation;
    public MusicNote DesiredNote;

    public NoteTranspositionResult()
    {
        
    }
    
    public NoteTranspositionResult(ENotation newNotation)
    {
        NewNotation = newNotation;
        DesiredNote = null;
    }
    
    public NoteTranspositionResult(MusicNote desiredNote)
    {
        DesiredNote = desiredNote;
        NewNotation = ENotation.None;
    }
}

/// <summary>
/// Utility class used to calculate possible transpositions of a tablature to transpose from.
/// </summary>
public class TranspositionFinder
{
    private const int MaxCount = 3;
    
    public List<TranspositionAttempt> RelevantTranspositions = new List<TranspositionAttempt>();
    public List<NoteTranspositionData> FromNotes;
    public List<NoteTranspositionData> NewNotes;

    /// <summary>
    /// Sum of the number of times each FromNote is played. If a from note is not found in the new scale
    /// or a tablature, it is still included by this count.
    /// </summary>
    public int TotalNotesPlayedCount;
    
    /// <summary>
    /// Flags if at least one transposition managed to find all of the notes of the FromNotes collection.
    /// </summary>
    public bool HasPerfectMatch;
    
    /// <summary>
    /// If the transposition target is for only one scale, we store the scale here.
    /// </summary>
    public Scale TargetScale;
    
    private Dictionary<int, NoteTranspositionData> _toNotesMap = new Dictionary<int, NoteTranspositionData>();
    private List<int> _semitoneMods = new List<int>();
    private List<TranspositionAttempt> _allTranspositions = new List<TranspositionAttempt>();
    private List<TranspositionAttempt> _preSelection = new List<TranspositionAttempt>();
    
    /// <summary>
    /// The steps must run in this order: PreSelect marks full transposes, and GetIntendedScale sets
    /// IsIntendedScale, which the sort below depends on. The result holds at most MaxCount entries.
    /// It prefers the intended scale, then the most notes played counted by frequency, then the
    /// most distinct notes matched. The lists are never cleared, so use one instance per search.
    /// </summary>
    public void FindTranspositions(TranspositionContext context)
    {
        PrepareWorkingData(context);
        FindAllTranspositions();
        PreSelect();

        var intendedScale = GetIntendedScale();
        
        _preSelection = _preSelection
            .OrderByDescending(t => t.IsIntendedScale)
            .ThenByDescending(t => t.NotesPlayed)
            .ThenByDescending(t => t.TransposedNotes)
            .ToList();
        
        // First throws if the preselection is empty.
        var bestSemitoneShift = _preSelection.First();
        // if the best preselected transposition is a perfect fit in the intended scale,
        // we show all perfect fit transpositions that are in the intended scale
        if (intendedScale == null && bestSemitoneShift.IsFullTranspose &&
            bestSemitoneShift.IsIntendedScale)
        {
            for (int i = 0;
                 i < _preSelection.Count && RelevantTranspositions.Count < MaxCount &&
                 _preSelection[i].IsFullTranspose && _preSelection[i].IsIntendedScale;
                 i++)
            {
                RelevantTranspositions.Add(_preSelection[i]);
            }
        }
        else
        {
            // With fewer than MaxCount candidates, all of them are kept and the intended-scale
            // attempt is appended.
            if (_preSelection.Count < MaxCount)
            {
                for (int i = 0; i < _preSelection.Count; i++)
                {
                    RelevantTranspositions.Add(_preSelection[i]);
                }

                if (intendedScale != null)
                {
                    RelevantTranspositions.Add(intendedScale);
                }
            }
            else
            {
                if (intendedScale == null)
                {
                    for (int i = 0; i < MaxCount; i++)
                    {
                        RelevantTranspositions.Add(_preSelection[i]);
                    }
                }
                else
                {
                    // The last slot is reserved for the intended-scale attempt.
                    for (int i = 0; i < MaxCount - 1; i++)
                    {
                        RelevantTranspositions.Add(_preSelection[i]);
                    }

                    RelevantTranspositions.Add(intendedScale);
                }
            }
        }
    }

    /// <summary>
    /// Both note lists are sorted by value so that First and Last are the lowest and highest notes.
    /// </summary>
    private void PrepareWorkingData(TranspositionContext context)
    {
        FromNotes = context.FromNotes.OrderBy(x => x.NoteValue).ToList();
        NewNotes = context.ToNotes.OrderBy(x => x.NoteValue).ToList();
        TotalNotesPlayedCount = FromNotes.Sum(n => n.TimesPlayed);

        foreach (var toNote in NewNotes)
        {
            _toNotesMap[toNote.NoteValue] = toNote;
        }
        
        foreach (var fromScale in context.FromScales)
        {
            foreach (var toScale in context.ToScales)
            {
                // Example: a root of C going to a root of D gives 2. The same interval from
                // several scale pairs is stored only once.
                var semitones = MusicStatics.GetInterval_Normalized(fromScale.RootNote, toScale.RootNote);
                GenericHelpers.AddUnique(_semitoneMods, semitones);
            }
        }
        
        if (context.ToScales.Count == 1)
        {
            TargetScale = context.ToScales[0];
        }
    }
    
    private void FindAllTranspositions()
    {
        // The shift range covers every shift where at least one from-note can land inside the
        // target range. Example: from-notes 60..72 and to-notes 55..79 give -17..19, so 37 shifts
        // are tried. Both lists must be non-empty.
        var minDistance = NewNotes.First().NoteValue - FromNotes.Last().NoteValue;
        var maxDistance = NewNotes.Last().NoteValue - FromNotes.First().NoteValue;
        var minSemitones = Math.Min(minDistance, maxDistance);
        var maxSemitones = Math.Max(minDistance, maxDistance);
        
        for (int semitoneShift = minSemitones; semitoneShift <= maxSemitones; semitoneShift++)
        {
            var attempt = new TranspositionAttempt(semitoneShift);
            _allTranspositions.Add(attempt);
            
            foreach (var fromNote in FromNotes)
            {
                var fromNoteValueAdjusted = fromNote.NoteValue + semitoneShift;
                // An exact hit counts toward both tallies. The octave-adjusted tallies also count
                // notes that land exactly one octave off a target note.
                if (_toNotesMap.ContainsKey(fromNoteValueAdjusted))
                {
                    attempt.TransposedNotes++;
                    attempt.NotesPlayed += fromNote.TimesPlayed;

                    attempt.TransposedNotes_OctaveAdjusted++;
                    attempt.NotesPlayed_OctaveAdjusted += fromNote.TimesPlayed;
                }
                else if(_toNotesMap.ContainsKey(fromNoteValueAdjusted + 12) ||
                        _toNotesMap.ContainsKey(fromNoteValueAdjusted - 12))
                {
                    attempt.TransposedNotes_OctaveAdjusted++;
                    attempt.NotesPlayed_OctaveAdjusted += fromNote.TimesPlayed;
                }
            }
        }
    }

    private void PreSelect()
    {
        var ordered = _allTranspositions.OrderByDescending(t => t.NotesPlayed).ToList();
        var maxNotesPlayedOccurrances = ordered[0].NotesPlayed;
        // When the best shift plays every note, all shifts tied with it are kept as full
        // transposes, with no MaxCount cap.
        if (maxNotesPlayedOccurrances == TotalNotesPlayedCount)
        {
            foreach (var attempt in ordered)
            {
                if (attempt.NotesPlayed < maxNotesPlayedOccurrances)
                {
                    break;
                }

                attempt.IsFullTranspose = true;
                _preSelection.Add(attempt);
            }
        }
        else
        {
            List<TranspositionAttempt> notesPlayedTooFewTimes = new();
            for (int i = 0; i < ordered.Count; i++)
            {
                // Outside the full-match case, at most MaxCount attempts are kept.
                if (_preSelection.Count == MaxCount)
                {
                    break;
                }

                var attempt = ordered[i];
                
                // we add all transposition attempts with the same amount of notes played as
                // the maximum found
                
                if (attempt.NotesPlayed >= maxNotesPlayedOccurrances)
                {
                    _preSelection.Add(attempt);
                }
                // if the notes played is but a threshold of the maximum number of notes played,
                // we add it if it belongs to the intended scale
                else if (attempt.NotesPlayed >= maxNotesPlayedOccurrances * 0.75)
                {
                    // Attempts within 75% of the maximum are kept only when they match the
                    // intended scale or when no scale intervals are known. Example: with a maximum
                    // of 40, an attempt needs at least 30.
                    var isIntendedScale = IsIntendedScale(attempt);
                    if (isIntendedScale || _semitoneMods.Count == 0)
                    {
                        _preSelection.Add(attempt);
                    }
                    else
                    {
                        notesPlayedTooFewTimes.Add(attempt);
                    }
                }
                else
                {
                    // The list is sorted descending, so every later attempt is also below the
                    // threshold.
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Marks the preselected attempts that match the intended scale. It returns null when one was
    /// already preselected or when no scale intervals are known. Otherwise it returns the best
    /// attempt among all shifts; First throws if no shift matches.
    /// </summary>
    private TranspositionAttempt GetIntendedScale()
    {
        var areAlreadyFound = false;
        // first find out if the relative scale was already found in the preselection
        foreach (var transposition in _preSelection)
        {
            if (IsIntendedScale(transposition))
            {
                transposition.IsIntendedScale = true;
                areAlreadyFound = true;
            }
        }
        
        if (areAlreadyFound || _semitoneMods.Count == 0)
        {
            return null;
        }

        // otherwise get the transposition that matches the scale interval while having the most played notes
        var result = _allTranspositions
            .Where(IsIntendedScale)
            .OrderByDescending(t => t.NotesPlayed)
            .ToList()
            .First();
        
        result.IsIntendedScale = true;
        return result;
    }
    
    private bool IsIntendedScale(TranspositionAttempt transposition)
    {
        // Normalizing lets shifts an octave apart count as the same scale relation, for example
        // -10 and 2.
        var normalized = MusicStatics.NormalizeNoteValueOrInterval(transposition.SemitoneShift);
        return _semitoneMods.Contains(normalized);
    }
}

public class TranspositionContext
{
    public IEnumerable<NoteTranspositionData> FromNotes;
    public IEnumerable<NoteTranspositionData> ToNotes;
    public List<Scale> FromScales;
    public List<Scale> ToScales;
}
