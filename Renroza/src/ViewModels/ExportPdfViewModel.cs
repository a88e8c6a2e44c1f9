/*
 * Backs the PDF export dialog. It holds the page and rendering options, the list of tracks to
 * export and the one track shown in preview, and turns them into a PDFSettings object for the
 * renderer. Every option change raises PropertyChanged, and the class handles that event itself:
 * it clears the renderer's preview cache and flips InvalidateVisual, and for options in the sizing
 * group it flips InvalidateMeasure too. Measure and DrawPreview both rebuild their settings
 * through GetSettings, so each call sees the current options. Zoom moves through fixed steps via
 * two commands, and HasError stops an export in which no track is ticked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Renroza.Localization;
using Renroza.PDF;
using Renroza.Services;
using SkiaSharp;

namespace Renroza.ViewModels;

public class ExportPdfViewModel : ErrorBaseViewModel, IDialogContent
{
    #region static
    /// <summary>
    /// Static fields are shared by every instance for the life of the process. Scale, FontScale and
    /// MinColumnWidth read them directly, IsLandscape and IsBlackAndWhite write them, so a reopened
    /// dialog starts from the same values.
    /// </summary>
    private static double _scale = 0.8;
    private static double _fontScale = 1;
    private static double _minColumnWidth = 27;
    private static bool _isLandscape = false;
    private static bool _isBlackAndWhite = false;

    public double MinColumnWidth
    {
        get => _minColumnWidth;
        set
        {
            if (_minColumnWidth == value)
                return;
            _minColumnWidth = value;
            OnPropertyChanged();
        }
    }

    #endregion

    /// <summary>
    /// These are published bounds for Scale, FontScale and MinColumnWidth. None of the setters
    /// clamps to them, so any limit has to come from whoever sets the values.
    /// </summary>
    public const double MinScale = 0.5;
    public const double MaxScale = 1;
    public const double MinFontScale = 0.8;
    public const double MaxFontScale = 1.4;
    public const double MinMinColumnWidth = 25;
    public const double MaxMinColumnWidth = 40;

    /// <summary>
    /// Seeded from the static value when the instance is created; changes are written back to it.
    /// </summary>
    private bool _landscape = _isLandscape;
    public bool IsLandscape
    {
        get => _landscape;
        set
        {
            if (_landscape == value)
                return;
            // Assigns both the instance copy and the static. The next dialog created opens with
            // this orientation, while an instance that is already open keeps its own copy.
            _landscape = _isLandscape = value;
            OnPropertyChanged();
        }
    }


    private bool _blackAndWhite = _isBlackAndWhite;
    public bool IsBlackAndWhite
    {
        get => _blackAndWhite;
        set
        {
            if (_blackAndWhite == value)
                return;
            // As with IsLandscape, the choice is written back to the static for dialogs created
            // later.
            _blackAndWhite = _isBlackAndWhite = value;
            OnPropertyChanged();
        }
    }

    #region global rendering settings
    // Use the same properties as the PDFSettings class, but use Binding to trigger the drawing event

    private bool _showNoteNames = IoC.Get<EditorSettingsViewModel>().ShowNoteNames;
    /// <summary>
    /// Seeded once from the editor's setting when the instance is created. Changes here stay in
    /// this dialog and are not written back to the editor settings.
    /// </summary>
    public bool ShowNoteNames
    {
        get => _showNoteNames;
        set
        {
            if (_showNoteNames == value)
                return;
            _showNoteNames = value;
            OnPropertyChanged();
        }
    }

    private bool _useSubscriptForOctave = IoC.Get<EditorSettingsViewModel>().UseSubscriptForOctave;
    /// <summary>
    /// Its backing field is named after the editor setting it is seeded from. Like ShowNoteNames,
    /// toggling it leaves the editor unchanged.
    /// </summary>
    public bool ShowOctaveAsSubscript
    {
        get => _useSubscriptForOctave;
        set
        {
            if (_useSubscriptForOctave == value)
                return;
            _useSubscriptForOctave = value;
            OnPropertyChanged();
        }
    }

    private bool _drawSubdivisionLines = true;
    public bool DrawSubdivisionLines
    {
        get => _drawSubdivisionLines;
        set
        {
            if (_drawSubdivisionLines == value)
                return;
            _drawSubdivisionLines = value;
            OnPropertyChanged();
        }
    }
    #endregion

    private bool _invalidateVisual;
    /// <summary>
    /// This is a toggle, not a state. The handler below flips it, so every flip is a real change
    /// that passes the equality guard and raises PropertyChanged. Whether it is true or false
    /// carries no meaning.
    /// </summary>
    public bool InvalidateVisual
    {
        get => _invalidateVisual;
        set
        {
            if (_invalidateVisual == value)
                return;
            _invalidateVisual = value;
            OnPropertyChanged();
        }
    }

    private bool _invalidateMeasure;
    /// <summary>
    /// Flipped alongside InvalidateVisual, but only for the options in the handler's second group,
    /// as a separate signal to re-measure.
    /// </summary>
    public bool InvalidateMeasure
    {
        get => _invalidateMeasure;
        set
        {
            if (_invalidateMeasure == value)
                return;
            _invalidateMeasure = value;
            OnPropertyChanged();
        }
    }


    private List<PDFTrackViewModel> _tracks;
    /// <summary>
    /// Holds every track of the tablature, not only those ticked for export. GetSettings counts
    /// this list to set IsSingleTrack.
    /// </summary>
    public List<PDFTrackViewModel> Tracks
    {
        get => _tracks;
        set
        {
            if (Equals(_tracks, value))
                return;
            _tracks = value;
            OnPropertyChanged();
        }
    }

    private PDFTrackViewModel _previewTrack;
    public PDFTrackViewModel PreviewTrack
    {
        get => _previewTrack;
        set
        {
            if (Equals(_previewTrack, value))
                return;
            _previewTrack = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Reads and writes the shared static _scale directly, so the value carries over to later
    /// dialogs without any write-back step. FontScale does the same.
    /// </summary>
    public double Scale
    {
        get => _scale;
        set
        {
            if (_scale == value)
                return;
            _scale = value;
            OnPropertyChanged();
        }
    }

    public double FontScale
    {
        get => _fontScale;
        set
        {
            if (_fontScale == value)
                return;
            _fontScale = value;
            OnPropertyChanged();
        }
    }

    // One can zoom with zoom into -> Draw --> Show 2 times bigger than before

    private float _zoom = 1;
    public float Zoom
    {
        get => _zoom;
        set
        {
            if (_zoom == value) 
                return;
            
            // Limits the value to 0.5–2; for example, 3 is stored as 2.
            _zoom = Math.Clamp(value, 0.5f, 2);
            OnPropertyChanged();

            // Derived after each change. At 2, CanZoomIn becomes false; at 0.5, CanZoomOut becomes
            // false; at 1.25, both stay true.
            CanZoomIn = _zoom < 2;
            CanZoomOut = _zoom > 0.5;
        }
    }


    private bool _canZoomIn = true;
    public bool CanZoomIn
    {
        get => _canZoomIn;
        set
        {
            if (_canZoomIn == value)
                return;
            _canZoomIn = value;
            OnPropertyChanged();
        }
    }

    private bool _canZoomOut = true;
    public bool CanZoomOut
    {
        get => _canZoomOut;
        set
        {
            if (_canZoomOut == value)
                return;
            _canZoomOut = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The zoom steps, in ascending order. ZoomInOrOut depends on that order to find the next
    /// larger or smaller step.
    /// </summary>
    private readonly List<float> _zooms =
    [
        .5f,
        .75f,
        1,
        1.25f,
        1.5f,
        1.75f,
        2
    ];

    #region Commands
    /// <summary>
    /// Set only by the constructor that takes a renderer. The parameterless and design-time
    /// constructors leave it null.
    /// </summary>
    private PDFRenderer _renderer;
    private ICommand _zoomInCommand;
    public ICommand ZoomInCommand
    {
        get => _zoomInCommand;
        set
        {
            if (Equals(_zoomInCommand, value))
                return;
            _zoomInCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand _zoomOutCommand;
    public ICommand ZoomOutCommand
    {
        get => _zoomOutCommand;
        set
        {
            if (Equals(_zoomOutCommand, value))
                return;
            _zoomOutCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand _restoreDefaultCommand;
    public ICommand RestoreDefaultCommand
    {
        get => _restoreDefaultCommand;
        set
        {
            if (Equals(_restoreDefaultCommand, value))
                return;
            _restoreDefaultCommand = value;
            OnPropertyChanged();
        }
    }
    #endregion


    public ExportPdfViewModel()
    {
    }

    public ExportPdfViewModel(TablatureViewModel tablature, PDFRenderer renderer)
    {
        _renderer = renderer;


        ZoomInCommand = new RelayCommand(() => ZoomInOrOut(true));
        ZoomOutCommand = new RelayCommand(() => ZoomInOrOut(false));

        // Wraps each tablature track in its own view model, keeping tablature order. The next line
        // reads Tracks[0], which needs at least one track, or the list indexer throws.
        Tracks = tablature.Tracks.Select(t => new PDFTrackViewModel(t)).ToList();
        PreviewTrack = Tracks[0];

        // Subscribed only after Tracks and PreviewTrack are set, so those first assignments
        // neither clear the preview cache nor flip the invalidation toggles.
        PropertyChanged += ExportPdfViewModel_PropertyChanged;


        RestoreDefaultCommand = new RelayCommand(() =>
        {
            // Through the properties, so the preview is drawn again with the defaults.
            MinColumnWidth = 27;
            Scale = MinFontScale;
            FontScale = 1;
        });
    }

    public PDFPreviewSize Measure()
    {
        // Clears the preview cache first, then measures the preview track's layout with a freshly
        // built settings object.
        _renderer.InvalidatePreviewCache();
        return PreviewTrack.Track.Measure( GetSettings());
    }

    public void DrawPreview(SKCanvas canvas, float viewportTop, float viewportBottom)
    {
        // Passes the visible vertical range through to the renderer on each draw. Because the
        // settings are rebuilt on every call, option changes take effect on the next draw with no
        // extra step.
        _renderer.RenderPreview(canvas, PreviewTrack.Track, GetSettings(), viewportTop, viewportBottom);
    }

    public PDFSettings GetSettings()
    {
        // Builds a new object on each call from the current property values. IsSingleTrack counts
        // all tracks, ticked or not, and the double options are narrowed to float.
        return new PDFSettings
        {
            IsBlackAndWhite = IsBlackAndWhite,
            IsLandscape = IsLandscape,
            ShowOctaveAsSubscript = ShowOctaveAsSubscript,
            ShowNoteNames = ShowNoteNames,
            IsSingleTrack = Tracks.Count == 1,
            Scale = (float)Scale,
            FontScale = (float)FontScale,
            MinColumnWidth = (float)MinColumnWidth,
            DrawSubdivisionLines = DrawSubdivisionLines
        };
    }

    private void ExportPdfViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // There are two groups. Options that only restyle the preview clear the cache and flip
        // InvalidateVisual; orientation, preview track, zoom, scale and column width also flip
        // InvalidateMeasure. The toggles raise their own property names, which are not listed
        // here, so flipping them does not re-enter this switch.
        switch (e.PropertyName)
        {
            case nameof(ShowNoteNames):
            case nameof(IsBlackAndWhite):
            case nameof(ShowOctaveAsSubscript):
            case nameof(DrawSubdivisionLines):
            case nameof(FontScale):
                _renderer.InvalidatePreviewCache();
                InvalidateVisual = !InvalidateVisual;
                break;
            case nameof(IsLandscape):
            case nameof(PreviewTrack):
            case nameof(Zoom):
            case nameof(Scale):
            case nameof(MinColumnWidth):
                _renderer.InvalidatePreviewCache();
                InvalidateMeasure = !InvalidateMeasure;
                InvalidateVisual = !InvalidateVisual;
                break;
        }
    }

    public bool HasError()
    {
        // Errors from an earlier call are cleared first, so calling again after a track is ticked
        // no longer reports the old error.
        ClearAllErrors();

        // Any is also false for an empty list, so a dialog with no tracks fails this check as
        // well.
        bool aTrackIsSelected = Tracks.Any(t => t.Export);
        if (!aTrackIsSelected)
        {
            // The entry under Tracks has an empty message; the text the user sees comes from
            // GenericErrorMessage.
            AddError(nameof(Tracks), "");
            GenericErrorMessage = Editor.Export_PDF_Error_SelectTrack;
        }

        return HasErrors;
    }

    private void ZoomInOrOut(bool zoomIn)
    {
        // Zooming in takes the first step above the current zoom, and zooming out takes the last
        // step below it, so from 1 the result is 1.25 or 0.75. At 2, zooming in finds no larger
        // step and falls back to 2, so the setter returns without a change.
        Zoom = zoomIn
            ? _zooms.FirstOrDefault(value => value > Zoom, _zooms.Last())
            : _zooms.LastOrDefault(value => value < Zoom, _zooms.Last());
    }
}

/// <summary>
/// One row of the track list: a display label, an export tick, and the layout used to measure and
/// render that track.
/// </summary>
public class PDFTrackViewModel : BaseViewModel
{
    private string _displayName;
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

    private bool _export;
    public bool Export
    {
        get => _export;
        set
        {
            if (_export == value)
                return;
            _export = value;
            OnPropertyChanged();
        }
    }


    public TrackLayout Track;

    public PDFTrackViewModel(TrackViewModel track)
    {
        // Every track starts ticked for export. DisplayName joins the number and the name, so
        // track 3 named X reads "3. X".
        Export = true;
        Track = new TrackLayout(track);
        DisplayName = $"{track.Number}. {track.Name.Name}";
    }
    /// <summary>
    /// Leaves Track null. The design-time data below uses this constructor, since it only needs the
    /// label and the tick.
    /// </summary>
    public PDFTrackViewModel()
    {
    }
}

/// <summary>
/// Sample data for the designer: dummy commands and two labelled tracks. It goes through the
/// parameterless base constructor, so no renderer is set and the PropertyChanged handler is never
/// attached.
/// </summary>
public class DesignExportPdfViewModel : ExportPdfViewModel
{
    public DesignExportPdfViewModel() : base()
    {
        ZoomInCommand = new DummyCommand();
        ZoomOutCommand = new DummyCommand();
        RestoreDefaultCommand = new DummyCommand();

        Tracks =
        [
            new PDFTrackViewModel
            {
                Export = true,
                DisplayName = "C# Annaziska 9",
            },
            new PDFTrackViewModel
            {
                Export = true,
                DisplayName = "F Low Pygmy 19",
            }
        ];

        PreviewTrack = Tracks[0];
    }
}
