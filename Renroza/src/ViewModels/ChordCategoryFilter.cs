/*
 * Wraps one chord category as a switchable filter for the chord chart, with a localized label and
 * a visibility flag. When the flag changes, the new value is written to the app settings and the
 * chart rebuilds its categories.
 */
#nullable enable
using System;
using Renroza.Core;
using Renroza.Services;

namespace Renroza.ViewModels;

public class ChordCategoryFilter : BaseViewModel
{
    /// <summary>
    /// Takes the category whose label is shown, the starting visibility, and the chart that is
    /// refreshed when the user toggles the filter.
    /// </summary>
    public ChordCategoryFilter(EChordCategory category, bool isVisible, ChordChartViewModel chordChart)
    {
        _chordCategory = category;
        _chordChart = chordChart;

        DisplayName = category.GetAttributeOfType<LocalizedNameAttribute>().LocalizedName;
        // The start value is assigned before the handler below is registered, so setting it here
        // does not go through that handler.
        IsVisible = isVisible;

        // On each change, the choice is saved to settings first (skipped when IoC.AppSettings is
        // null), and then the chart is asked to rebuild.
        AddValueChangedHandler(nameof(IsVisible), () =>
        {
            IoC.AppSettings?.SetChordChartFilter(_chordCategory, IsVisible);
            _chordChart.UpdateChordCategories();
        });
    }

    ChordChartViewModel _chordChart;
    EChordCategory _chordCategory;

    public EChordCategory ChordCategory => _chordCategory;

    bool _isVisible;

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            // Assigning the same value returns early, so a repeated assignment raises no
            // notification.
            if (_isVisible == value)
                return;

            _isVisible = value;
            OnPropertyChanged();
        }
    }

    string _displayName;

    public string DisplayName
    {
        get => _displayName;
        set
        {
            if (string.Equals(_displayName, value, StringComparison.Ordinal))
                return;
            _displayName = value;
            OnPropertyChanged();
        }
    }
}
