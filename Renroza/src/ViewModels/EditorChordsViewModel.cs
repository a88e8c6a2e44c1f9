using System.ComponentModel;

namespace Renroza.ViewModels;

/// <summary>
/// Links the chord chart to the editor's note highlighting, reacting to chord selection only when
/// the user picks a chord, not when this class changes it.
/// </summary>
public class EditorChordsViewModel : BaseViewModel
{
    /// <summary>
    /// Set while this class itself changes the chart, so the resulting CurrentChord notification is
    /// ignored instead of looping back into the handpan highlighting.
    /// </summary>
    private bool _skipChordChangedCallback;

    private TablatureEditorViewModel _editor;
    public TablatureEditorViewModel Editor
    {
        get => _editor;
        set
        {
            if (Equals(_editor, value))
                return;
            _editor = value;
            OnPropertyChanged();
        }
    }

    private ChordChartViewModel _chordChart;
    public ChordChartViewModel ChordChart
    {
        get => _chordChart;
        set
        {
            if (Equals(_chordChart, value))
                return;
            _chordChart = value;
            OnPropertyChanged();
        }
    }

    public EditorChordsViewModel(TablatureEditorViewModel editor, ChordChartViewModel chords)
    {
        Editor = editor;
        ChordChart = chords;

        ChordChart.PropertyChanged += ChordChart_PropertyChanged;
    }

    public void SetHandpan(HandpanViewModel handpan)
    {
        // Don't fire the CurrentChordChanged event
        // while setting the handpan. That event updates
        // the handpan UI. We're already doing that here
        // in the caller (EditorPage code-behind).
        _skipChordChangedCallback = true;
        ChordChart.SetHandpan(handpan);
        _skipChordChangedCallback = false;
    }

    /// <summary>
    /// Deselects without triggering the highlight logic; the flag is reset right after, so this
    /// must run on the thread that raises PropertyChanged.
    /// </summary>
    public void ClearChord()
    {
        _skipChordChangedCallback = true;
        ChordChart.SelectChord(null);
        _skipChordChangedCallback = false;
    }

    private void ChordChart_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ChordChart.CurrentChord) && !_skipChordChangedCallback)
        {
            OnCurrentChordChanged();
        }
    }

    private void OnCurrentChordChanged()
    {
        if (Editor.IsPlaying)
        {
            // We are playing a track and selecting a chord at
            // the same time. We need to deselect the chord as
            // fully as possible.
            ClearChord();
        }
        else
        {
            // No chord selected means the handpan goes back to showing the editor's notes; a
            // selected chord takes over, so track highlights are switched off.
            if (ChordChart.CurrentChord is null)
            {
                Editor.HighlightHandpanNotes();
            }
            else
            {
                Editor.SelectedTrack.Instrument.TurnOffHighlightedNotes();
            }
        }
    }
}
