/*
 * Backs an export dialog that lists one checkable option per track of a tablature, plus a
 * metronome option. It also chooses between exporting the whole tablature and exporting the
 * current selection. Every track starts checked, and the view model listens to each option so that
 * a shown error disappears once a track is checked again. HasError decides whether the dialog may
 * proceed, and GetTracksToExport returns the checked tracks in tablature order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renroza.ViewModels;

public class ExportAsPageViewModel : BaseViewModel, IDialogContent
{
    private List<TrackExportOption> _trackItems;

    public List<TrackExportOption> TrackItems
    {
        get => _trackItems;
        set
        {
            if (Equals(_trackItems, value)) return;
            _trackItems = value;
            OnPropertyChanged();
        }
    }

    private bool _addMetronomeTrack;

    public bool AddMetronomeTrack
    {
        get => _addMetronomeTrack;
        set
        {
            if (_addMetronomeTrack == value) return;
            _addMetronomeTrack = value;
            OnPropertyChanged();
        }
    }

    private bool _exportFullTablature;

    public bool ExportFullTablature
    {
        get => _exportFullTablature;
        set
        {
            if (_exportFullTablature == value) return;
            _exportFullTablature = value;
            OnPropertyChanged();
        }
    }

    private bool _canExportSelection;

    public bool CanExportSelection
    {
        get => _canExportSelection;
        set
        {
            if (_canExportSelection == value) return;
            _canExportSelection = value;
            OnPropertyChanged();
        }
    }

    private bool _showErrorMessage;

    public bool ShowErrorMessage
    {
        get => _showErrorMessage;
        set
        {
            if (_showErrorMessage == value) return;
            _showErrorMessage = value;
            OnPropertyChanged();
        }
    }

    private bool _showSelectionChoice;

    public bool ShowSelectionChoice
    {
        get => _showSelectionChoice;
        set
        {
            if (_showSelectionChoice == value) return;
            _showSelectionChoice = value;
            OnPropertyChanged();
        }
    }

    public ExportAsPageViewModel(TablatureViewModel tablature, Selection selection, bool showSelectionChoice)
    {
        TrackItems = new List<TrackExportOption>();

        foreach (var track in tablature.Tracks)
        {
            var propertyChanged = new TrackExportOption(track);
            propertyChanged.Export = true;
            propertyChanged.PropertyChanged += Item_PropertyChanged;
            TrackItems.Add(propertyChanged);
        }

        AddMetronomeTrack = false;

        // A selection counts only when it is non-null and its From and To subdivision indices
        // differ.
        var hasSelection = selection != null && selection.FromSubdivisionIndex != selection.ToSubdivisionIndex;

        ShowSelectionChoice = showSelectionChoice;
        // Full export is forced when the choice is not offered or nothing is selected. Selection
        // export is enabled only when a selection exists.
        ExportFullTablature = !showSelectionChoice || !hasSelection;
        CanExportSelection = hasSelection;
    }

    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // This handler only clears the error and never sets it; setting it is left to HasError.
        if (e.PropertyName == nameof(TrackExportOption.Export) && ShowErrorMessage)
            if (TrackItems.Any(x => x.Export))
                ShowErrorMessage = false;
    }

    public List<TrackViewModel> GetTracksToExport()
    {
        var result = new List<TrackViewModel>();
        foreach (var trackExportOption in TrackItems)
            if (trackExportOption.Export)
                result.Add(trackExportOption.Track);
        return result;
    }

    public bool HasError()
    {
        // Fails only when no track is checked and no metronome track is added, so unchecking every
        // track with the metronome on still passes.
        ShowErrorMessage = !TrackItems.Any(x => x.Export) && !AddMetronomeTrack;
        return ShowErrorMessage;
    }
}
