/*
 * Wraps one track as a checkable export option whose label combines the track number and name,
 * e.g. track 2 named "Bass" gives "2. Bass". The option starts checked, and its change
 * notifications let a parent dialog react.
 */
using System;

namespace Renroza.ViewModels;

public class TrackExportOption : BaseViewModel
{
    private string _displayName;

    public string DisplayName
    {
        get => _displayName;
        set
        {
            if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
            _displayName = value;
            OnPropertyChanged();
        }
    }

    private bool _export;

    public bool Export
    {
        get => _export;
        set
        {
            if (_export == value) return;
            _export = value;
            OnPropertyChanged();
        }
    }

    public TrackViewModel Track;

    public TrackExportOption(TrackViewModel track)
    {
        Track = track;
        Export = true;
        DisplayName = $"{track.Number}. {track.Name.Name}";
    }

    /// <summary>
    /// Leaves Track null and Export false.
    /// </summary>
    public TrackExportOption()
    {

    }
}
