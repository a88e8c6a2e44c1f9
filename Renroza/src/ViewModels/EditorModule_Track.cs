/*
 * Manages the tracks of the tablature being edited and the handpan each track plays. It adds and
 * deletes tracks, and it replaces, edits, tunes and transposes a track's instrument. Commands are
 * created in Init and call async handlers. Every handpan change goes through
 * InternalUpdateHandpanAsync, which picks or builds a Transposer and sends a ChangeHandpanCommand
 * that carries this module. Each track needs InitializeTrack before use. That call fills the
 * track's lookup maps, which link each notation to its visuals, sample names, typed text and
 * animation ids. It also stores the note-name, numbering and notation conventions on the track, so
 * UpdateTrackSettings can later compare them with the application settings and rebuild only what
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Services.Notification;
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Localization;
using Renroza.Services.Audio;
using Renroza.Services.Handpan;
using Renroza.Services;
using Link = Renroza.Localization.Link;

namespace Renroza.ViewModels;

/// <summary>
/// Acts as the editor's track module and as the ITrackHost that each initialized track points back
/// to.
/// </summary>
public class EditorModule_Track : TablatureEditorModule, ITrackHost
{
    /// <summary>
    /// The five service fields are set only by the parameterised constructor and stay null when the
    /// parameterless one is used.
    /// </summary>
    private readonly IDialogManager _dialogManager;
    private readonly HomePageFactory _factory;
    private readonly ToastManager _toastManager;
    private readonly ApplicationSettings _appSettings;
    private readonly HandpanStore _handpanStore;

    /// <summary>
    /// Leaves every service field null. The design-time subclass below builds on this constructor
    /// and replaces each command with a dummy, so none of the handlers that need services are wired
    /// there.
    /// </summary>
    public EditorModule_Track()
    {
        
    }

    public EditorModule_Track(IDialogManager dialogManager, HomePageFactory factory, ToastManager toastManager, ApplicationSettings appSettings, HandpanStore handpanStore)
    {
        _dialogManager = dialogManager;
        _factory = factory;
        _toastManager = toastManager;
        _appSettings = appSettings;
        _handpanStore = handpanStore;
    }

    /// <summary>
    /// Must run before the commands are used, because each command property stays null until this
    /// assigns it. Every handler reads Editor, so Editor is set first.
    /// </summary>
    public override void Init(TablatureEditorViewModel editor)
    {
        Editor = editor;
        AddTrackCommand = EditorCommand(AddTrackAsync);
        DeleteTrackCommand = EditorCommand(DeleteTrackAsync);
        BrowseHandpansCommand = EditorCommand(BrowseHandpansAsync);
        EditHandpanCommand = EditorCommand(EditHandpanAsync);
        // Tune up and tune down share one handler and differ only in the direction flag.
        TuneUpCommand = EditorCommand(() => TuneUpOrDownAsync(true));
        TuneDownCommand = EditorCommand(() => TuneUpOrDownAsync(false));
        QuickTransposeCommand = EditorCommand(QuickTransposeAsync);
        // Unlike the other commands, saving is built directly as an AsyncCommand and not through
        // the EditorCommand wrapper.
        SaveHandpanCommand = new AsyncCommand(SaveHandpanAsync, false);
    }

    #region COMMANDS

    private ICommand addTrackCommand;
    /// <summary>
    /// Each command property follows the same pattern: assigning the instance it already holds
    /// returns early and raises no PropertyChanged.
    /// </summary>
    public ICommand AddTrackCommand
    {
        get => addTrackCommand;
        set
        {
            if (Equals(addTrackCommand, value))
                return;
            addTrackCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand deleteTrackCommand;
    public ICommand DeleteTrackCommand
    {
        get => deleteTrackCommand;
        set
        {
            if (Equals(deleteTrackCommand, value))
                return;
            deleteTrackCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand browseHandpansCommand;
    public ICommand BrowseHandpansCommand
    {
        get => browseHandpansCommand;
        set
        {
            if (Equals(browseHandpansCommand, value))
                return;
            browseHandpansCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand editHandpanCommand;
    public ICommand EditHandpanCommand
    {
        get => editHandpanCommand;
        set
        {
            if (Equals(editHandpanCommand, value))
                return;
            editHandpanCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand tuneUpCommand;
    public ICommand TuneUpCommand
    {
        get => tuneUpCommand;
        set
        {
            if (Equals(tuneUpCommand, value))
                return;
            tuneUpCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand tuneDownCommand;
    public ICommand TuneDownCommand
    {
        get => tuneDownCommand;
        set
        {
            if (Equals(tuneDownCommand, value))
                return;
            tuneDownCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand quickTransposeCommand;
    public ICommand QuickTransposeCommand
    {
        get => quickTransposeCommand;
        set
        {
            if (Equals(quickTransposeCommand, value))
                return;
            quickTransposeCommand = value;
            OnPropertyChanged();
        }
    }

    private ICommand saveHandpanCommand;
    public ICommand SaveHandpanCommand
    {
        get => saveHandpanCommand;
        set
        {
            if (Equals(saveHandpanCommand, value))
                return;
            saveHandpanCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion


    /// <summary>
    /// Applies a new instrument to a track. The instrument must be assigned before
    /// BuildNotationMap, because the maps are read from track.Instrument. The editor is told about
    /// the change only after the maps are rebuilt.
    /// </summary>
    public void UpdateTrackHandpan(TrackViewModel track, HandpanViewModel handpan, string trackName)
    {
        track.Name.ChangeName(trackName);
        handpan.InitializeView(track, true);
        track.Instrument = handpan;
        BuildNotationMap(track);
        Editor.HandpanChanged();
    }

    /// <summary>
    /// TrackHost is set on every call, even for a track that is already initialized. An initialized
    /// track only gets its settings brought up to date. Otherwise the instrument view and all maps
    /// are built once and the track is marked as initialized.
    /// </summary>
    public void InitializeTrack(TrackViewModel track)
    {
        track.TrackHost = this;

        if (track.IsInitialized)
        {
            UpdateTrackSettings(track);
            return;
        }

        track.Instrument.InitializeView(track, true);
        BuildNotationMap(track);
        track.IsInitialized = true;
    }

    /// <summary>
    /// Compares the conventions stored on the track with the current settings and redoes only the
    /// work affected. Example: a numbering change on an instrument with custom numbering causes no
    /// renumbering and no rebuild, unless the notepan setting also changed. The new values are
    /// still stored at the end, so that change is not picked up again later.
    /// </summary>
    public void UpdateTrackSettings(TrackViewModel track)
    {
        var noteNameConvention = _appSettings.Get(s => s.NoteNameConvention);
        var numConvention = _appSettings.Get(s => s.NumberingConvention);

        var newNotepanNotation = _appSettings.Get(s => s.UseNotepanNotationConvention);
        var notationChanged = newNotepanNotation != track.UseNotepanNotation;
        var noteNameChanged = track.NoteNameConvention != noteNameConvention;

        // Renumbering changes the text of each note number, so the maps must be rebuilt as well.
        if (track.NumberingConvention != numConvention && !track.Instrument.UseCustomNumbering)
        {
            track.Instrument.UpdateNumbering();
            notationChanged = true;
        }

        if (notationChanged)
            BuildNotationMap(track);

        // A note-name change updates the existing visuals in place instead of rebuilding the maps.
        if (noteNameChanged)
        {
            track.Instrument.UpdateNoteDisplayNames();
            track.Instrument.SetDescription();

            foreach (var noteNameVisual in track.NotationToVisual_NoteName.Values)
                noteNameVisual.UpdateNoteName();
        }

        track.NumberingConvention = numConvention;
        track.UseNotepanNotation = newNotepanNotation;
        track.NoteNameConvention = noteNameConvention;
    }

    /// <summary>
    /// Visual maps come first because BuildInputMap reads NotationToVisual_NoteNumber. The
    /// conventions are stored afterwards so that a following UpdateTrackSettings sees nothing
    /// pending.
    /// </summary>
    private void BuildNotationMap(TrackViewModel track)
    {
        BuildVisualMaps(track);
        BuildInputMap(track);
        BuildAnimationMap(track);

        track.NumberingConvention = _appSettings.Get(s => s.NumberingConvention);
        track.UseNotepanNotation = _appSettings.Get(s => s.UseNotepanNotationConvention);
        track.NoteNameConvention = _appSettings.Get(s => s.NoteNameConvention);
    }

    /// <summary>
    /// Replaces the three dictionaries with new instances instead of clearing them. Notes that are
    /// neither tonefields nor ding domes add nothing. The special sounds are added last and
    /// overwrite any entry with the same key.
    /// </summary>
    private void BuildVisualMaps(TrackViewModel track)
    {
        var handpan = track.Instrument;
        track.NotationToVisual_NoteNumber = new Dictionary<ENotation, VisualNotation>();
        track.NotationToVisual_NoteName = new Dictionary<ENotation, NoteNameVisualNotation>();
        track.NotationToSampleName = new Dictionary<ENotation, string>();

        foreach (var note in handpan.Notes)
        {
            // A tonefield gives exactly one entry in each map: its number visual, its note-name
            // visual and its sample name.
            if (note.IsNoteTonefield())
            {
                var notation = note.GetNotation();
                var sample = note.NoteSample;

                track.NotationToVisual_NoteNumber[notation] = new VisualNotation(note.Notation);
                track.NotationToVisual_NoteName[notation] = new NoteNameVisualNotation(new MusicNote(sample.Note, sample.Octave));
                track.NotationToSampleName[notation] = sample.GetSampleName();
            }
            else if (note.IsDingDome())
            {
                var dingMain = note.GetNotation();
                var sample = note.NoteSample;
                var octave = sample.Octave;
                var intValue = MusicStatics.GetNumericValue(sample.Note, octave);
                // The main ding uses the dedicated Ding sample only when its pitch value is at or
                // below HighestDingValue. Above that limit the type is null and the plain note
                // sample is used.
                EDingSampleType? dingSampleType = intValue <= HandpanStatics.HighestDingValue ? EDingSampleType.Ding : null;

                track.NotationToSampleName[dingMain] = SoundSamples.GetSampleName(sample.Note, octave, dingSampleType);
                track.NotationToVisual_NoteNumber[dingMain] = new VisualNotation(note.Notation);
                track.NotationToVisual_NoteName[dingMain] = new NoteNameVisualNotation(new MusicNote(sample.Note, sample.Octave));

                // Lowers the octave one step at a time until the value is no longer above the
                // limit. The shoulder, palm-mute and tonefield samples then come from that lower
                // octave, while the main entry keeps the original octave.
                while (intValue > HandpanStatics.HighestDingValue)
                {
                    octave -= 1;
                    intValue = MusicStatics.GetNumericValue(sample.Note, octave);
                }

                var dingLinkedDomeSampleName = SoundSamples.GetSampleName(sample.Note, octave, EDingSampleType.DingShoulder);
                var dingLinkedPalmMuteSampleName = SoundSamples.GetSampleName(sample.Note, octave, EDingSampleType.DingPalmMute);
                var dingLinkedTonefieldSampleName = SoundSamples.GetSampleName(sample.Note, octave, EDingSampleType.DingTonefield);

                AddPercussiveSoundNotation(track, dingMain.GetLinkedDingTonefield(), dingLinkedTonefieldSampleName);
                AddPercussiveSoundNotation(track, dingMain.GetLinkedDingShoulder(), dingLinkedDomeSampleName);
                AddPercussiveSoundNotation(track, dingMain.GetLinkedPalmMute(), dingLinkedPalmMuteSampleName);
            }
        }

        // Specials
        AddPercussiveSoundNotation(track, ENotation.Fist, handpan.GetFistSoundName());
        AddPercussiveSoundNotation(track, ENotation.TakSlap, SoundSamples.GetSampleName(PercussiveSound.Slap));
        AddPercussiveSoundNotation(track, ENotation.Knock, SoundSamples.GetSampleName(PercussiveSound.Knock));
        AddPercussiveSoundNotation(track, ENotation.GhostNote, SoundSamples.GetSampleName(PercussiveSound.GhostNote));
    }

    /// <summary>
    /// The visual text comes from the UseNotepanNotation flag of the EditorSettingsViewModel
    /// resolved through IoC, not from the application setting stored on the track. The same text is
    /// used in both the number map and the name map, and the indexer replaces any earlier entry.
    /// </summary>
    private void AddPercussiveSoundNotation(TrackViewModel track, ENotation notation, string sampleName)
    {
        var visualNotation = notation.GetVisualNotation(Services.IoC.Get<EditorSettingsViewModel>().UseNotepanNotation);
        track.NotationToVisual_NoteNumber[notation] = new VisualNotation(visualNotation);
        track.NotationToVisual_NoteName[notation] = new NoteNameVisualNotation(visualNotation);
        track.NotationToSampleName[notation] = sampleName;
    }

    /// <summary>
    /// Maps typed text to notations. Each visible main text maps to its notation. A multi-character
    /// text also reserves its first character with a null value.
    /// </summary>
    private void BuildInputMap(TrackViewModel track)
    {
        track.TextInputToNotation = new Dictionary<string, ENotation?>();

        foreach (var (notation, vn) in track.NotationToVisual_NoteNumber)
        {
            // All displayed values like 1up; 1up can be entered by input
            var value = vn.Main;
            track.TextInputToNotation[value] = notation;

            // for multiple characters, adds single characters you can escape from using the ambiguous characters case
            if (value.Length > 1)
            {
                var firstChar = value.Substring(0, 1);
                // TryAdd never replaces an entry that already exists. A later full key equal to
                // that character does replace the null through the indexer. Example: "1up" adds
                // "1up" and a null "1", and a plain "1" note that comes later makes "1" point to
                // its notation.
                track.TextInputToNotation.TryAdd(firstChar, null);

                // Note that we add these single characters AFTER the primary keys, 
                // effectively making them the LESS important keys. This allows the conversion logic to still use these characters if need be without messing up
                // any normal single character visual notation like T or S.
            }
        }
    }

    /// <summary>
    /// EHandpanPart.None maps to -1. Each note's part maps to its animation id, and a later note
    /// with the same part overwrites an earlier one.
    /// </summary>
    private void BuildAnimationMap(TrackViewModel track)
    {
        track.AnimationIds = new Dictionary<EHandpanPart, int>();
        track.AnimationIds[EHandpanPart.None] = -1;

        foreach (var note in track.Instrument.Notes)
            track.AnimationIds[note.HandpanPart] = note.AnimationId;
    }

    /// <summary>
    /// Asks for a handpan only when the caller gives none, and returns false if the dialog is
    /// cancelled. The track is added to the tablature directly, not through Editor.Edition, and
    /// then the track numbers and subdivisions are updated.
    /// </summary>
    public async Task<bool> AddFirstTrackAsync(TablatureViewModel tablature, HandpanViewModel handpan = null)
    {
        handpan ??= await SelectHandpanAsync(Localization.Editor.Overlay_CreateTablature_Title, Localization.Editor.Overlay_CreateTablature_CTA, true);
        if (handpan == null)
            return false;

        var track = CreateNewTrack(tablature, handpan);
        tablature.Tracks.Add(track);
        tablature.SetTrackNumber();
        tablature.UpdateSubdivisions(0);
        return true;
    }

    public async Task AddTrackAsync()
    {
        // Without structure-editing rights, only a premium notice is shown.
        if (!CanEditStructure)
        {
            _toastManager.NeedPremium_Feature(false);
            return;
        }

        // SelectedTrack.Instrument is read without a null check, so this expects a selected track.
        // It is passed as the handpan the chooser starts from.
        var handpan = await SelectHandpanAsync(Localization.Editor.Overlay_CreateTrack_Title, Localization.Editor.Overlay_CreateTrack_CTA, false, SelectedTrack.Instrument);
        if (handpan == null)
            return;

        var track = CreateNewTrack(Tablature, handpan);

        // The new track is added through an undoable command run by Editor.Edition, not added to
        // the tablature directly.
        var command = new AddTrackCommand
        {
            Selection = Selection,
            ThisTablature = Tablature,
            TrackToAdd = track,
        };

        await Editor.Edition.TryExecuteAsync(command);
    }

    /// <summary>
    /// Reuses the handpan collection page from the factory and overwrites its title and button text
    /// on each call. Focus goes back to the editor whether the dialog was confirmed or not. A
    /// cancelled dialog gives null; otherwise the page's selected handpan is returned.
    /// </summary>
    private async Task<HandpanViewModel> SelectHandpanAsync(string title, string okButtonText, bool skipCloseAnimation = false, HandpanViewModel handpan = null)
    {
        var handpanCollection = (HandpanCollectionViewModel)_factory.GetPage(HomePage.Handpans);
        handpanCollection.OkButtonText = okButtonText;
        handpanCollection.Title = title;
        handpanCollection.LoadWithHandpanAsync(handpan);

        var dialog = new DialogViewModel
        {
            HideCloseButton = true,
            HideButtons = true,
            Content = handpanCollection,
            FillBehavior = new FillBehavior {MaxHeight = 850d, MaxWidth = 1300d},
        };

        var ok = await _dialogManager.ShowAsync(dialog);
        Focus();
        if (!ok)
            return null;

        return handpanCollection.SelectedHandpan;
    }

    /// <summary>
    /// The track is named after the handpan and initialized before any bars exist. It then gets one
    /// bar per tempo-track bar with the same beat count. Example: tempo bars of 4, 4 and 3 beats
    /// give three bars of 4, 4 and 3 beats.
    /// </summary>
    public TrackViewModel CreateNewTrack(TablatureViewModel tablature, HandpanViewModel handpan)
    {
        var track = new TrackViewModel(tablature, handpan.Name)
        {
            Instrument = handpan,
        };

        InitializeTrack(track);

        // One bar for each bar of the tempo track
        for (var i = 0; i < tablature.TempoTrack.BarsCount; i++)
            track.Bars.Add(new Bar(track, tablature.TempoTrack.GetNumberOfBeatsInBar(i)));

        return track;
    }

    private async Task DeleteTrackAsync(object parameter)
    {
        // Any parameter that is not a TrackViewModel is ignored without a message.
        if (parameter is not TrackViewModel track)
            return;

        if (!CanEditStructure)
        {
            _toastManager.NeedPremium_Feature(false);
            return;
        }

        // The last remaining track can never be deleted. The user is told why and focus goes back
        // to the editor.
        if (Tablature.Tracks.Count == 1)
        {
            await _dialogManager.ShowAsync(new DialogViewModel
            {
                HasCancelButton = false,
                Content = new MessageViewModel(Localization.Editor.Track_Error_CannotDelete, Localization.Editor.Track_Error_CannotDelete_Title, 500d),
            });

            Focus();
            return;
        }

        var command = new DeleteTrackCommand
        {
            Selection = Selection,
            TrackToDelete = track
        };

        await Editor.Edition.TryExecuteAsync(command);
        Focus();
    }

    private async Task SaveHandpanAsync()
    {
        if (SelectedTrack == null)
            return;

        // checkIfExists is passed as true. AlreadyExists only shows information, and nothing else is
        // changed.
        var result = await _handpanStore.SaveNewAsync(SelectedTrack.Instrument, checkIfExists: true);
        // Saved and AlreadyExists only show a toast for 2 or 4 seconds. Error shows the general
        // error toast, and any other result shows nothing.
        switch (result)
        {
            case HandpanSaveResult.Saved:
                _toastManager.Success(Localization.Editor.Handpan_Save_Success, 2, double.NaN);
                break;

            case HandpanSaveResult.AlreadyExists:
                _toastManager.Info(Localization.Handpan.Collection_Message_AlreadyExists, 4, double.NaN);
                break;

            case HandpanSaveResult.Error:
                _toastManager.UnexpectedError();
                break;
        }
    }

    private async Task EditHandpanAsync()
    {
        if (IsReadOnly)
        {
            _toastManager.NeedPremium_Feature(false);
            return;
        }

        // Nothing happens during playback or when no track is selected.
        if (Editor.IsPlaying || SelectedTrack == null)
            return;

        var editor = IoC.Get<HandpanEditorViewModel>();
        editor.Initialize(SelectedTrack.Instrument, false);
        var dialog = new DialogViewModel
        {
            Content = editor,
            HideButtons = true,
            HideCloseButton = true,
        };

        // Cancelling the editor leaves the track unchanged.
        if (!await _dialogManager.ShowAsync(dialog))
            return;

        // Updating  the current track
        var newHandpan = editor.GetHandpan();
        // No transposer is passed, so the edited handpan also goes through the same-handpan check
        // and, when needed, the transposition dialog.
        await InternalUpdateHandpanAsync(newHandpan);
    }

    private async Task TuneUpOrDownAsync(bool tuneUp)
    {
        if (Editor.IsPlaying || SelectedTrack == null)
            return;

        // When tuning would go out of range, an error is shown and the matching menu item is
        // disabled. Nothing in this module turns that item back on.
        if (!HandpanStatics.CanTuneUpOrDown(SelectedTrack.Instrument.Notes, tuneUp))
        {
            var message = HandpanStatics.GetTuneUpOrDownErrorMessage(tuneUp);
            _toastManager.Error(message, duration: 5, width: 450);
            if (tuneUp)
                Editor.TuneUpMenuItem.IsEnabled = false;
            else
                Editor.TuneDownMenuItem.IsEnabled = false;

            return;
        }

        var (newHandpan, useSharp) = HandpanStatics.TuneUpOrDownAsync(SelectedTrack.Instrument, tuneUp);
        // All notations map to themselves with a shift of one semitone up or down. Because a
        // transposer is passed, InternalUpdateHandpanAsync skips both the same-handpan check and
        // the transposition dialog.
        var transposer = GetIdentityTransposer(tuneUp ? 1 : -1, useSharp);

        await InternalUpdateHandpanAsync(newHandpan, transposer);
    }

    private async Task QuickTransposeAsync(object parameter)
    {
        if (IsReadOnly)
        {
            _toastManager.NeedPremium_Transposition();
            return;
        }

        // The menu item carries the handpan's Guid, or the UserHandpanItem once the handpan was
        // updated.
        Guid? handpanId = parameter switch { Guid id => id, UserHandpanItem item => item.Id, _ => null };
        // A parameter that is neither a Guid nor a UserHandpanItem gives a null id and stops here.
        if (Editor.IsPlaying || SelectedTrack == null || handpanId == null)
            return;

        // A handpan missing from the store shows an error instead of changing the track.
        var userHandpan = await _handpanStore.GetAsync(handpanId.Value);
        if (userHandpan == null)
        {
            _toastManager.Error(Localization.Editor.Handpan_Error_NotFound, duration: 6, width: 450);
            return;
        }

        var handpan = userHandpan.ToViewModel();

        await InternalUpdateHandpanAsync(handpan);
    }

    private async Task BrowseHandpansAsync()
    {
        if (IsReadOnly)
        {
            _toastManager.NeedPremium_Transposition();
            return;
        }

        // Playback or having no selected track makes this do nothing, as in the other handpan
        // handlers.
        if (Editor.IsPlaying || SelectedTrack == null)
            return;

        // The chooser opens on the current instrument, and a cancelled choice leaves the track
        // unchanged.
        var handpan = await SelectHandpanAsync(Localization.Editor.Handpan_BrowseHandpans_DialogTitle, Core.Localization.Common.Select, false, SelectedTrack.Instrument);
        if (handpan == null)
            return;

        await InternalUpdateHandpanAsync(handpan);
    }

    private async Task InternalUpdateHandpanAsync(HandpanViewModel handpan, Transposer transposer = null)
    {
        // Without a given transposer, the handler picks one. An identical handpan only shows a
        // notice. The same tuning with a different layout or naming gets an identity transposer
        // with no dialog. Anything else opens the transposition dialog, and cancelling it gives
        // null.
        if (transposer == null)
        {
            // New transposer
            var (isSameHandpan, isSameTuning) = IsSameHandpan(handpan);
            if (isSameHandpan)
            {
                _toastManager.Info(Localization.Editor.Handpan_SameHandpan, 5, 450);
                return;
            }

            transposer = isSameTuning ? GetIdentityTransposer() : await GetTransposerAsync(handpan);
        }

        if (transposer == null)
            return;

        // A track still named after its instrument takes the new handpan's name, while a renamed
        // track keeps its own. Example: a track called "D Kurd" on a "D Kurd" moved to "C Amara"
        // becomes "C Amara", but "Intro" stays "Intro".
        var trackName = SelectedTrack.Name.Name == SelectedTrack.Instrument.Name
            ? handpan.Name
            : SelectedTrack.Name.Name;

        // The previous instrument is copied so the command keeps its state apart from the instance
        // the track holds now.
        var command = new ChangeHandpanCommand
        {
            Selection = Selection,
            PreviousHandpan = SelectedTrack.Instrument.Copy(),
            PreviousTrackName = SelectedTrack.Name.Name,
            NewHandpan = handpan,
            NewTrackName = trackName,
            Transposer = transposer,
            TrackManager = this
        };

        // In read-only mode the command is run directly while holding Editor.Lock, not through
        // Editor.Edition. Exceptions are reported, and the lock is released in every case.
        if (IsReadOnly)
        {
            await Editor.Lock.WaitAsync();
            try { command.TryExecute(); }
            catch (Exception e) { e.Report(); }
            finally { Editor.Lock.Release(); }
            Focus();
        }
        else
        {
            await Editor.Edition.TryExecuteAsync(command);
        }
    }

    /// <summary>
    /// Compares the candidate with the current instrument. The name, layout id, centred first note,
    /// custom numbering or note count can each mark it as a different handpan.
    /// </summary>
    private (bool isSameHandpan, bool isSameTuning) IsSameHandpan(HandpanViewModel handpan)
    {
        var isSameHandpan = true;
        var isSameTuning = true;

        var originalHandpan = SelectedTrack.Instrument;
        if (handpan.Name != originalHandpan.Name ||
            handpan.MutantNotesLayoutId != originalHandpan.MutantNotesLayoutId ||
            handpan.IsFirstNoteCentered != originalHandpan.IsFirstNoteCentered ||
            handpan.UseCustomNumbering != originalHandpan.UseCustomNumbering ||
            handpan.Notes.Count != originalHandpan.Notes.Count)
        {
            isSameHandpan = false;
        }

        foreach (var note in SelectedTrack.Instrument.Notes)
        {
            // Notes without a sample are ignored.
            if (note.NoteSample == null)
                continue;

            // Notes are paired by HandpanPart. A missing partner, or one without a sample, makes
            // the tuning different and stops the loop.
            var otherNote = handpan.Notes.FirstOrDefault(n => n.HandpanPart == note.HandpanPart);
            if (otherNote == null || otherNote.NoteSample == null)
            {
                isSameTuning = false;
                break;
            }

            // Tuning compares only note and octave. A different custom notation or X/Y position
            // changes the handpan but not its tuning. Example: one note moved sideways gives
            // isSameHandpan false and isSameTuning true, so an identity transposer is used.
            if (otherNote.NoteSample.Note != note.NoteSample.Note ||
                otherNote.NoteSample.Octave != note.NoteSample.Octave)
                isSameTuning = false;

            if (otherNote.CustomNotation != note.CustomNotation ||
                otherNote.X != note.X ||
                otherNote.Y != note.Y)
            {
                isSameHandpan = false;
            }
        }

        // A different tuning always means a different handpan.
        if (!isSameTuning)
            isSameHandpan = false;

        return (isSameHandpan, isSameTuning);
    }

    /// <summary>
    /// Maps every notation used by the selected track to itself. A non-zero semitoneMod adds a
    /// pitch shift without renaming any notation, and no custom notes are given.
    /// </summary>
    private Transposer GetIdentityTransposer(int semitoneMod = 0, bool useSharp = true)
    {
        var noteTranspositionResults = new Dictionary<ENotation, NoteTranspositionResult>();
        foreach (var notation in SelectedTrack.GetAllNotations())
            noteTranspositionResults.Add(notation, new NoteTranspositionResult(notation));

        return new Transposer(noteTranspositionResults, semitoneMod: semitoneMod, useSharp: useSharp, customNotes: null);
    }

    /// <summary>
    /// Describes the current notes with their usage counts and the scales of both instruments. It
    /// finds the possible transpositions and lets the user choose one in a dialog shown through
    /// IoC.Dialog. Cancelling the dialog gives null.
    /// </summary>
    private async Task<Transposer> GetTransposerAsync(HandpanViewModel newHandpan)
    {
        // Build transposition page
        var transpositionContext = new TranspositionContext
        {
            FromNotes = GetTranspositionData(),
            FromScales = SelectedTrack.Instrument.GetScales(),
            ToNotes = newHandpan.GetTranspositionData(),
            ToScales = newHandpan.GetScales()
        };
        var transpositionFinder = new TranspositionFinder();
        transpositionFinder.FindTranspositions(transpositionContext);

        var transpositionHeader = SelectedTrack.Instrument.Name + "  >  " + newHandpan.Name;
        var transpositionPage = new TranspositionPageViewModel(transpositionFinder, newHandpan.Name, transpositionHeader);

        var dialog = new DialogViewModel
        {
            Title = Localization.Editor.Transposition_DialogTitle,
            OkButtonText = Localization.Editor.Transposition_OkButtonText,
            HelpLink = Link.Help_Transposition,
            Content = transpositionPage,
            TopMost = false
        };

        if (!await IoC.Dialog.ShowAsync(dialog))
            return null;

        // Build Transposer
        return GetTransposer(transpositionPage);
    }

    /// <summary>
    /// Entries with the same notation collapse into one, and the last one wins. Then each
    /// subdivision's four slots are counted. Example: a notation found in slots 0 and 2 of three
    /// subdivisions gets TimesPlayed increased by 6. Notations that the instrument does not list
    /// are not counted.
    /// </summary>
    private IEnumerable<NoteTranspositionData> GetTranspositionData()
    {
        var notes = SelectedTrack.Instrument.GetTranspositionData();
        var notesDico = new Dictionary<ENotation, NoteTranspositionData>();
        foreach (var trData in notes) // There are some duplicated...
            notesDico[trData.Notation] = trData;

        foreach (var subdivision in SelectedTrack.Subdivisions)
        {
            for (var k = 0; k < 4; k++)
            {
                ENotation notation = subdivision[k].Note;
                if (notesDico.ContainsKey(notation))
                    notesDico[subdivision[k].Note].TimesPlayed++;
            }
        }

        return notesDico.Values;
    }

    /// <summary>
    /// Uses the first selected transposition. Each source notation maps to the chosen note on the
    /// new handpan.
    /// </summary>
    private Transposer GetTransposer(TranspositionPageViewModel page)
    {
        var transposition = page.Transpositions.FirstOrDefault(x => x.IsSelected);
        var noteTranspositionResults = new Dictionary<ENotation, NoteTranspositionResult>();
        foreach (var trNote in transposition.Notes)
        {
            var actualNote = trNote.SelectedNote;
            var ntr = actualNote == null // If not present in the scale, default to the desired note.
                ? new NoteTranspositionResult(trNote.DesiredNote)
                : new NoteTranspositionResult(actualNote.Notation);

            noteTranspositionResults.Add(trNote.SourceNotation, ntr);
        }

        // Percussive specials are the same on every handpan, so they map to themselves.
        noteTranspositionResults.Add(ENotation.GhostNote, new NoteTranspositionResult(ENotation.GhostNote));
        noteTranspositionResults.Add(ENotation.TakSlap, new NoteTranspositionResult(ENotation.TakSlap));
        noteTranspositionResults.Add(ENotation.Fist, new NoteTranspositionResult(ENotation.Fist));
        noteTranspositionResults.Add(ENotation.Knock, new NoteTranspositionResult(ENotation.Knock));

        // Ding shoulder, ding tonefield and palm mute are kept only if the new notes include a
        // ding notation. Otherwise they map to None.
        if (page.NewNotes.Any(n => n.Notation.IsDingNotation()))
        {
            noteTranspositionResults.Add(ENotation.DingShoulder, new NoteTranspositionResult(ENotation.DingShoulder));
            noteTranspositionResults.Add(ENotation.DingTonefield, new NoteTranspositionResult(ENotation.DingTonefield));
            noteTranspositionResults.Add(ENotation.PalmMute, new NoteTranspositionResult(ENotation.PalmMute));
        }
        else
        {
            noteTranspositionResults.Add(ENotation.DingShoulder, new NoteTranspositionResult(ENotation.None));
            noteTranspositionResults.Add(ENotation.DingTonefield, new NoteTranspositionResult(ENotation.None));
            noteTranspositionResults.Add(ENotation.PalmMute, new NoteTranspositionResult(ENotation.None));
        }

        // The semitone shift comes from the chosen transposition. The sharp spelling and custom
        // notes come from the page.
        return new Transposer(noteTranspositionResults, semitoneMod: transposition.SemitoneMod, useSharp: page.NewNotesUseSharp, customNotes: page.NewNotes);
    }
}

/// <summary>
/// A design-time version that takes the editor directly and sets every command to a DummyCommand
/// instead of calling Init. It has no services.
/// </summary>
public class DesignEditorModule_Track : EditorModule_Track
{
    public DesignEditorModule_Track(TablatureEditorViewModel editor)
    {
        Editor = editor;

        EditHandpanCommand = new DummyCommand();
        AddTrackCommand = new DummyCommand();
        DeleteTrackCommand = new DummyCommand();

        BrowseHandpansCommand = new DummyCommand();
        TuneUpCommand = new DummyCommand();
        TuneDownCommand = new DummyCommand();
        QuickTransposeCommand = new DummyCommand();
        SaveHandpanCommand = new DummyCommand();
    }
}
