using Renroza.Services.Audio;
using Renroza.ViewModels;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Renroza.Services.Playback;

public class BASSPlaybackEngine : IPlaybackEngine {
    private readonly IAudioEngine _audioEngine;
    private readonly ApplicationSettings _appSettings;
    /// <summary>
    /// The delegates are kept in fields so they stay referenced while BASS holds them as native
    /// callbacks; passing a method group straight to BASS_ChannelSetSync would let the collector
    /// free the delegate while syncs are still pending.
    /// </summary>
    private SYNCPROC _notePlayedSync;
    private SYNCPROC _playbackEndedSync;
    private SYNCPROC _playbackStartedSync;
    private SYNCPROC _playbackStartingSync;

    public event Action<double>? PlaybackStarting = null;
    public event Action? PlaybackStarted = null;
    public event Action? PlaybackStopped = null;
    public event Action<NotePlayedArgs>? NotePlayed = null;

    private bool _isPlaying = false;
    private double _speedRatio = 0;

    private int _mixer = 0;
    private List<NotePlayedArgs> _payloads = [];
    private CancellationTokenSource? _cts = null;
    private readonly object _bufferLock = new();
    private List<PlaybackTrack> _tracks = [];
    private PlaybackMetronomeTrack? _metronomeTrack = null;
    private string _metronomeSampleName = "";

    private double _playbackStartPosition = 0;      // The time in seconds at which the playback stared
    private int _playbackStartBarIndex = 0;         // The index of the bar at which the playback started
    private int _playbackStartBeatIndex = 0;        // The index of the beat at which the playback started

    private double _loopStartSeconds = 0;           // The time in seconds at which the loop starts
    private int _loopStartBarIndex = 0;             // The index of the bar at which the loop starts
    private int _loopStartBeatIndex = 0;            // The index of the beat at which the loop starts
    private double _loopEndSeconds = 0;             // The time in seconds at which the loop stops

    private double _mixerPositionOffset = 0;        // The amount of silence (in seconds) added at the beginning of the mixer; for grace notes
    private double _graceNoteOffset = 0;            // The number of seconds to add to the mixer position offset; for grace notes
    private double _countdownOffset = 0;            // The amount of silence (in seconds) countdown ticks ocuppy at the begining of the mixer

    private TablatureEditorViewModel _editor = null!;
    public BASSPlaybackEngine(IAudioEngine audioEngine, ApplicationSettings appSettings) {
        _audioEngine = audioEngine;
        _appSettings = appSettings;

        _notePlayedSync = NotePlayedSyncCallback;
        _playbackEndedSync = PlaybackEndedSyncCallback;
        _playbackStartedSync = PlaybackStartedSyncCallback;
        _playbackStartingSync = PlaybackStartingSyncCallback;

        _metronomeSampleName = SoundSamples.GetMetronomeSampleName(appSettings.Get<string>(s => s.MetronomeTickSound));

        appSettings.MetronomeTickSoundChanged += value => {
            if (!_isPlaying) {
                _metronomeSampleName = SoundSamples.GetMetronomeSampleName(value);
                _audioEngine.Play(_metronomeSampleName);
            }
        };
        appSettings.MetronomeVolumeChanged += value => {
            _metronomeTrack?.SetDesiredVolume(value);
        };
    }

    /// <summary>
    /// Whether the playback is going on or not
    /// </summary>
    public bool IsPlaying() {
        return _isPlaying;
    }

    /// <summary>
    /// This method is responsible for starting the playback
    /// </summary>
    /// <param name="editor">The editor from which the playback should read</param>
    public void StartPlayback(TablatureEditorViewModel editor) {
        StopMix();
        _isPlaying = true;
        _cts = new CancellationTokenSource();

        _editor = editor;

        SplitSubdivision subdivisionUnderCursor = editor.Selection.FromSubdivision;
        _playbackStartPosition = subdivisionUnderCursor.PositionSeconds;
        _playbackStartBarIndex = subdivisionUnderCursor.BarIndex;
        _playbackStartBeatIndex = subdivisionUnderCursor.BeatIndex;

        _tracks = [.. editor.Tablature.Tracks.Select(track => new PlaybackTrack(track))];

        int metronomeVolume = _appSettings.Get<int>(s => s.MetronomeVolume);
        _metronomeTrack = new PlaybackMetronomeTrack(editor.Tablature, metronomeVolume);

        NormalizeSpeedRatio();
        InitLoopBounds(editor.Selection);
        InitStartPosition();
        StartMix();
    }

    /// <summary>
    /// Stops the playback
    /// </summary>
    public void StopPlayback() {
        const bool hasReachedPlaybackEnd = true;
        StopPlaybackInternal(!hasReachedPlaybackEnd);
    }

    /// <summary>
    /// Stops the playback
    /// </summary>
    /// <param name="hasReachedPlaybackEnd">Whether the stop was caused by reaching the end of the playback</param>
    private void StopPlaybackInternal(bool hasReachedPlaybackEnd) {
        if (!_isPlaying)
            return;

        SplitSubdivision subdivisionUnderCursor = GetSubdivisionUnderCursor();
        StopMix();
        PlaybackStopped?.Invoke();
        _isPlaying = false;
        _tracks.Clear();
        _metronomeTrack = null;

        _editor.Playback.OnPlaybackStopped(hasReachedPlaybackEnd, subdivisionUnderCursor);
        _editor = null!;
    }

    /// <summary>
    /// Changes the playback position to another subdivision.
    /// </summary>
    /// <param name="subdivision">A subdivision that represents the new playback position</param>
    public void Seek(SplitSubdivision subdivision) {
        if (!_isPlaying)
            return;
        StopMix();
        PlaybackStopped?.Invoke();

        _playbackStartPosition = subdivision.PositionSeconds;
        _playbackStartBarIndex = subdivision.BarIndex;
        _playbackStartBeatIndex = subdivision.BeatIndex;
        // A seek outside the selected range drops the range loop and falls back to the whole
        // tablature.
        if (_playbackStartPosition < _loopStartSeconds || _playbackStartPosition > _loopEndSeconds)
            LoopWholeTablature();

        NormalizeSpeedRatio();
        InitStartPosition();
        StartMix();
    }

    /// <summary>
    /// Updates the speed ratio to match the current value from the state
    /// </summary>
    public void UpdateSpeedRatio() {
        if (!_isPlaying)
            return;

        double playbackPos = GetPlaybackCurrentPosition();
        SplitSubdivision subdivision = _editor.SelectedTrack.Bars
                .LastOrDefault(bar => bar.GetFirstSubdivision().PositionSeconds <= playbackPos)
                .LastOrDefault(s => s.PositionSeconds <= playbackPos);

        _playbackStartPosition = playbackPos;
        _playbackStartBarIndex = subdivision.BarIndex;
        _playbackStartBeatIndex = subdivision.BeatIndex;

        StopMix();
        NormalizeSpeedRatio();
        InitStartPosition();
        StartMix(true);
    }

    #region BASS Sync Callbacks
    /// <summary>
    /// BASS callback for when the playback is about to start
    /// </summary>
    private void PlaybackStartingSyncCallback(int handle, int channel, int data, nint user) {
        PlaybackStarting?.Invoke(_playbackStartPosition);
    }

    /// <summary>
    /// BASS callback for when the playback has started
    /// </summary>
    private void PlaybackStartedSyncCallback(int handle, int channel, int data, nint user) {
        PlaybackStarted?.Invoke();
    }

    /// <summary>
    /// BASS callback for when playback has reached the end. It can occur in echo mode or normal mode, for the selected range or the whole tablature.
    /// </summary>
    private void PlaybackEndedSyncCallback(int handle, int channel, int data, nint user) {
        if (_editor.Playback.LoopEnabled) {
            StopMix();
            PlaybackStopped?.Invoke();

            _playbackStartPosition = _loopStartSeconds;
            _playbackStartBarIndex = _loopStartBarIndex;
            _playbackStartBeatIndex = _loopStartBeatIndex;

            bool countdownOnEachLoop = _appSettings.Get<bool>(s => s.CountdownOnEachLoop);

            NormalizeSpeedRatio();
            InitStartPosition();
            // If a count-in is not wanted on every loop, later loop passes restart with no
            // count-in.
            StartMix(!countdownOnEachLoop);
        }
        else {
            const bool hasReachedPlaybackEnd = true;
            StopPlaybackInternal(hasReachedPlaybackEnd);
        }
    }
    #endregion

    /// <summary>
    /// Gets the current position of the playback in seconds
    /// </summary>
    public double GetPlaybackCurrentPosition() {
        // The mixer clock runs at playback speed, so mixer seconds past the silent lead-in are
        // scaled back to tablature seconds. For example, 3 s of mixer time after a 1 s offset at a
        // 0.5 ratio gives 1 s of tablature time.
        double elapsedSeconds = (GetMixerCurrentPosition() - _mixerPositionOffset) * _speedRatio;
        double estimatedPos = _playbackStartPosition + elapsedSeconds;
        // During the count-in or grace lead-in the mixer position is below the offset, so the
        // estimate would fall before the start point; it is held at the start position instead.
        return Math.Max(_playbackStartPosition, estimatedPos);
    }

    /// <summary>
    /// Gets the subdivision under the playback cursor. Useful when stoppint the playback;
    /// playback stops when it has reached the end of a subdivision - which is the bigger than 50% point of a subdivision,
    /// so if the current subdivision is the one in which is playback now, we select the next one.
    /// </summary>
    private SplitSubdivision GetSubdivisionUnderCursor() {
        double playbackPos = GetPlaybackCurrentPosition();
        SplitSubdivision subdivision = _editor.SelectedTrack.Bars
                .LastOrDefault(bar => bar.GetFirstSubdivision().PositionSeconds <= playbackPos)
                .LastOrDefault(s => s.PositionSeconds <= playbackPos);

        // Once past the subdivision's midpoint, the next subdivision is treated as the one under
        // the cursor; on the last subdivision it stays put.
        if (playbackPos >= (subdivision.PositionSeconds + subdivision.DurationSeconds / 2)) {
            int nextSubdivisionIndex = subdivision.Index + 1;
            if (nextSubdivisionIndex < _editor.SelectedTrack.Subdivisions.Count) {
                subdivision = _editor.SelectedTrack.Subdivisions[nextSubdivisionIndex];
            }
        }
        return subdivision;
    }

    /// <summary>
    /// Converts a playback time in seconds to a position in the tablature
    /// </summary>
    public Vector3 PositionSecondsToVector(double positionSeconds) {
        if (_editor == null || !_isPlaying)
            return new Vector3(0, 0);
        foreach (PlaybackTrack playbackTrack in _tracks) {
            if (playbackTrack.Track == _editor.SelectedTrack) { // We only animate the selected track
                // CurrentIndex may sit past the end (int.MaxValue or after buffering), so it is
                // clamped before indexing. The loop then steps back from buffered-ahead
                // subdivisions to the one at the given time.
                int currentIndex = Math.Clamp(playbackTrack.CurrentIndex, 0, playbackTrack.Track.Subdivisions.Count - 1);
                SplitSubdivision currentSubdivision = playbackTrack.Track.Subdivisions[currentIndex];
                // we need to shift for each subdivision below, that haven't been played yet
                while (currentSubdivision.PositionSeconds > positionSeconds) {
                    if (currentIndex == 0) {
                        break;
                    }
                    currentIndex--;
                    currentSubdivision = playbackTrack.Track.Subdivisions[currentIndex];
                }
                return new Vector3(currentSubdivision.BarIndex, currentIndex);
            }
        }
        return new Vector3(0, 0);
    }

    #region Initialize
    /// <summary>
    /// Defines the loop's start and end time bounds.
    /// If user has selected a range, the playback will loop between subdivisions in selection.
    /// Otherwise, it will loop through the whole tablature.
    /// </summary>
    private void InitLoopBounds(Selection selection) {
        if (selection.FromSubdivisionIndex != selection.ToSubdivisionIndex) {
            _loopStartSeconds = selection.FromSubdivision.PositionSeconds;
            _loopStartBarIndex = selection.FromSubdivision.BarIndex;
            _loopStartBeatIndex = selection.FromSubdivision.BeatIndex;
            // The end is pulled 5 ms before the last subdivision ends, so the next subdivision's
            // notes are not buffered into the loop.
            _loopEndSeconds = selection.ToSubdivision.PositionSeconds + selection.ToSubdivision.DurationSeconds - 0.005;

        }
        else {
            LoopWholeTablature();
        }
    }

    /// <summary>
    /// Configures the playback to go through the whole tablature.
    /// </summary>
    private void LoopWholeTablature() {
        _loopStartSeconds = 0;
        _loopStartBarIndex = 0;
        _loopStartBeatIndex = 0;
        _loopEndSeconds = _editor.Tablature.GetDuration();
    }

    /// <summary>
    /// Calculates the speed ratio based on the input controller from the view.
    /// It doesn't call StopPlayback, StartPlayback and other playback controlling methods because this method should be internal for the engine core.
    /// </summary>
    private void NormalizeSpeedRatio() {
        // The UI value is a percentage; it is clamped to 5–150 and turned into a factor of
        // 0.05–1.5, so the ratio never reaches zero and the divisions by it stay defined.
        _speedRatio = Math.Clamp(_editor.Playback.SpeedRatio, 5, 150) / 100.0;
    }

    /// <summary>
    /// Initializes the time offset that will make the playback start at the desired point.
    /// It does so by setting the pointer to the clock for all PlaybackTracks.
    /// This way, the playback engine won't wait until the desired position to start playing notes and showing animations.
    /// </summary>
    private void InitStartPosition() {
        int barIndex = _playbackStartBarIndex;
        double minStartTime = _playbackStartPosition;

        // set the pointers based on the start position
        foreach (PlaybackTrack playbackTrack in _tracks) {
            TrackViewModel track = playbackTrack.Track;
            // A start mid-bar takes the first subdivision at or after the position. If none is
            // left in the bar, the next bar is tried, and int.MaxValue marks a track with nothing
            // left to play.
            SplitSubdivision? subdivision = track.Bars[barIndex].FirstOrDefault(c => c.PositionSeconds >= _playbackStartPosition);

            if (subdivision == null && barIndex + 1 < track.Bars.Count) { // might be the last subdivision of the bar or all of these notes may've been played already (overlapping voices)
                subdivision = track.Bars[barIndex + 1].FirstOrDefault(subdivision => subdivision.PositionSeconds >= _playbackStartPosition);
            }
            playbackTrack.CurrentIndex = subdivision != null ? subdivision.Index : int.MaxValue;

            if(subdivision != null) {
                minStartTime = Math.Min(minStartTime, subdivision.StartsAt());
            }
        }

        // calculate new offset
        double graceNoteOffset = (_playbackStartPosition - minStartTime) / _speedRatio;
        _graceNoteOffset = Math.Max(0, graceNoteOffset);

        // Now, same stuff but for metronome
        TempoBar tempoBar = _metronomeTrack!.TempoTrack.Bars[barIndex];
        TempoBeat? tempoBeat = tempoBar.Beats.FirstOrDefault(b => b.PositionSeconds >= _playbackStartPosition);
        if (tempoBeat == null && barIndex + 1 < _metronomeTrack.TempoTrack.Bars.Count) {
            barIndex++;
            tempoBar = _metronomeTrack.TempoTrack.Bars[barIndex];
            tempoBeat = tempoBar.Beats.FirstOrDefault(b => b.PositionSeconds >= _playbackStartPosition);
        }
        // With no beat at or after the start, the metronome is parked past the end, so
        // GetCurrentBeat returns null.
        if(tempoBeat == null) {
            _metronomeTrack.CurrentBarIndex = int.MaxValue;
            return;
        }
        _metronomeTrack.CurrentBarIndex = barIndex;
        _metronomeTrack.CurrentBeatIndex = tempoBar.Beats.IndexOf(tempoBeat);
    }

    /// <summary>
    /// Creates BASS mixers for each track
    /// </summary>
    private void CreateMixers() {
        const BASSFlag mainFlags = BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_MIXER_NONSTOP | BASSFlag.BASS_SAMPLE_FLOAT;
        const BASSFlag trackFlags = BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_MIXER_NONSTOP | BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT;

        _mixer = BassMix.BASS_Mixer_StreamCreate(44100, 1, mainFlags);
        foreach (PlaybackTrack playbackTrack in _tracks) {
            // -1 is never a real volume, so the first buffering pass always applies the volume
            // attribute to the new mixer.
            playbackTrack.CurrentVolume = -1;
            playbackTrack.Mixer = BassMix.BASS_Mixer_StreamCreate(44100, 1, trackFlags);
            BassMix.BASS_Mixer_StreamAddChannelEx(_mixer, playbackTrack.Mixer, BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE, 0, 0);
        }
        _metronomeTrack!.CurrentVolume = -1;
        _metronomeTrack.Mixer = BassMix.BASS_Mixer_StreamCreate(44100, 1, trackFlags);
        BassMix.BASS_Mixer_StreamAddChannelEx(_mixer, _metronomeTrack.Mixer, BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE, 0, 0);
    }

    /// <summary>
    /// Plays metronome ticks to count down the playback. It's better not to count down if the user is playing in a loop.
    /// </summary>
    private void InitCountdown() {
        if (!_editor.Playback.CountdownEnabled)
            return;

        TempoBeat beat = _editor.Tablature.TempoTrack.GetBeat(_playbackStartBarIndex, _playbackStartBeatIndex);
        float beatDuration = 60f / beat.Tempo;
        int countdownDuration = _appSettings.Get<int>(s => s.CountdownDuration);

        int sampleHandle = _audioEngine.GetOrLoadSample(_metronomeSampleName);
        const BASSFlag flags = BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_FILTER;

        void AddTick(int i) {
            int sample = Bass.BASS_SampleGetChannel(sampleHandle, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_MONO);
            if (sample != 0) {
                // Tick 0 sits at byte 0; each later tick is spaced one beat apart, stretched by
                // the speed ratio.
                long tickPositionBytes = i == 0 ? 0 : Bass.BASS_ChannelSeconds2Bytes(_mixer, i * beatDuration / _speedRatio);
                // Plays in the global mixer, because countdown is synced among tracks.
                BassMix.BASS_Mixer_StreamAddChannelEx(_mixer, sample, flags, tickPositionBytes, 0);
            }
        }

        for (int i = 0; i < countdownDuration; i++) {
            AddTick(i);
        }

        // When the start point lies after its beat, one extra tick is added, and that remaining
        // gap is added to the count-in so the first note still lands on time.
        double beatDelta = _playbackStartPosition - beat.PositionSeconds;
        if (beatDelta > 0.003) {
            AddTick(countdownDuration);
        }
        // The count-in length is in mixer seconds. For example, 4 ticks at 120 BPM (0.5 s each)
        // with no delta at a 0.5 ratio give 4 s.
        _countdownOffset = (countdownDuration * beatDuration + beatDelta) / _speedRatio;
    }

    /// <summary>
    /// Creates all mixers and callbacks and starts playing
    /// </summary>
    private void StartMix(bool skipCountdown = false) {
        _cts?.Cancel();
        _cts = new();

        CreateMixers();

        _countdownOffset = 0;
        if (!skipCountdown)
            InitCountdown();

        // Count-in and grace-note lead-in overlap rather than add up, so the longer of the two
        // decides when the tablature clock starts.
        _mixerPositionOffset = Math.Max(_graceNoteOffset, _countdownOffset);

        // Set the callbacks for when the playback is about to start
        Bass.BASS_ChannelSetSync(_mixer, BASSSync.BASS_SYNC_ONETIME, 0, _playbackStartingSync, 0);


        // Set the callbacks for when the playback has started
        long marginedPositionBytes = Bass.BASS_ChannelSeconds2Bytes(_mixer, _mixerPositionOffset);
        // A sync at byte 0 is not accepted, so the started callback is moved to at least byte 1
        // even when there is no lead-in.
        marginedPositionBytes = Math.Max(marginedPositionBytes, 1); // Bass doesn't accept syncs at position 0;
        Bass.BASS_ChannelSetSync(_mixer, BASSSync.BASS_SYNC_ONETIME, marginedPositionBytes, _playbackStartedSync, 0);

        // A one-time end sync is registered once per mix; the position is computed from the
        // current offset and ratio.
        long endPositionBytes = GetPositionBytes(_loopEndSeconds);
        Bass.BASS_ChannelSetSync(_mixer, BASSSync.BASS_SYNC_ONETIME, endPositionBytes, _playbackEndedSync, 0);


        StartPlaybackLoop(_cts.Token);

        // Plays the music mixer
        Bass.BASS_ChannelPlay(_mixer, false);
    }

    /// <summary>
    /// Cancels mixer playback and frees resources
    /// </summary>
    private void StopMix() {
        lock (_bufferLock) {
            _cts?.Cancel();
            _cts = null;

            lock (_payloads) {
                _payloads.Clear();
            }
            Bass.BASS_ChannelStop(_mixer);
            Bass.BASS_StreamFree(_mixer);
            _mixerPositionOffset = 0;
            _graceNoteOffset = 0;
            _countdownOffset = 0;
        }
    }
    #endregion

    /// <summary>
    /// The position of the mixer in seconds.
    /// </summary>
    private double GetMixerCurrentPosition() {
        long mixerBytePos = Bass.BASS_ChannelGetPosition(_mixer);
        return Bass.BASS_ChannelBytes2Seconds(_mixer, mixerBytePos);
    }

    /// <summary>
    /// Converts "actual" position in seconds (tablature clock) to a position in the mixer (mixer clock)
    /// </summary>
    private long GetPositionBytes(double positionSeconds) {
        // This is the inverse of GetPlaybackCurrentPosition. For example, tablature second 12 with
        // a start at 10, a ratio of 0.5 and a 1 s offset maps to mixer second 5.
        double normalizedSeconds = (positionSeconds - _playbackStartPosition) / _speedRatio;
        double markedPosition = _mixerPositionOffset + normalizedSeconds;
        return Bass.BASS_ChannelSeconds2Bytes(_mixer, markedPosition);
    }

    #region Playback Main Loop
    /// <summary>
    /// Adds notes in QueueBuffer to the playback mixer.
    /// The way this mixer is configured, user can have a different put on each track as well as changing music speed gradually, without tremors.
    /// </summary>
    private void StartPlaybackLoop(CancellationToken token) {
        FillMixerBuffer();

        // The buffer refills about every 30 ms until playback stops or this token is cancelled;
        // StartMix cancels the previous token, so only one loop runs per mix.
        Task.Run(async () => {
            while (_isPlaying && !token.IsCancellationRequested) {
                lock (_bufferLock) {
                    if (!token.IsCancellationRequested)
                        FillMixerBuffer();
                }
                await Task.Delay(30);
            }
        }); // mixer buffer loop
    }

    /// <summary>
    /// Adds notes to the mixer.
    /// </summary>
    private void FillMixerBuffer() {
        // we may need a little margin due to latency between BASS calls
        double playbackPosition = GetPlaybackCurrentPosition();
        const double maxBufferDuration = 2.0; // Loads audio in packs of 2 seconds. This way, FillMixerBuffer() can be called more rarely.
        double targetPos = Math.Min(playbackPosition + maxBufferDuration, _loopEndSeconds);
        const double metronomeMaxBufferDuration = 1.0;
        double metronomeTargetPos = Math.Min(playbackPosition + metronomeMaxBufferDuration, _loopEndSeconds);

        BufferTracks(targetPos);
        BufferMetronome(metronomeTargetPos);
    }

    private void BufferTracks(double lookahead) {
        bool anySolo = _tracks.Any(t => t.Track.IsSolo);

        foreach (PlaybackTrack playbackTrack in _tracks) {
            float desiredTrackVolume = playbackTrack.Volume;
            if (playbackTrack.Mute || (anySolo && !playbackTrack.Solo))
                desiredTrackVolume = 0;

            if (desiredTrackVolume != playbackTrack.CurrentVolume) {
                Bass.BASS_ChannelSetAttribute(playbackTrack.Mixer, BASSAttribute.BASS_ATTRIB_VOL, desiredTrackVolume * 1.8F);
                playbackTrack.CurrentVolume = desiredTrackVolume;
            }

            List<SplitSubdivision> subdivisions = playbackTrack.Track.Subdivisions;

            while (playbackTrack.CurrentIndex < subdivisions.Count && subdivisions[playbackTrack.CurrentIndex].PositionSeconds <= lookahead) {
                SplitSubdivision tabSubdivision = subdivisions[playbackTrack.CurrentIndex];
                foreach (PlaybackNote playbackNote in tabSubdivision.GetPlaybackNotes()) {
                    BufferNote(playbackNote, playbackTrack.Mixer);
                }

                playbackTrack.CurrentIndex++;
            }
        }
    }

    private void BufferMetronome(double lookahead) {

        // Update metronome volume IF NEEDED
        float desiredVolume = _editor.Playback.MetronomeEnabled ? _metronomeTrack!.DesiredVolume : 0;
        if (desiredVolume != _metronomeTrack!.CurrentVolume) {
            _metronomeTrack.CurrentVolume = desiredVolume;
            Bass.BASS_ChannelSetAttribute(_metronomeTrack.Mixer, BASSAttribute.BASS_ATTRIB_VOL, desiredVolume * 1.8F);
        }

        // Play the beats
        TempoBeat? nextBeat = _metronomeTrack!.GetCurrentBeat(lookahead);
        while (nextBeat != null) {
            // load the sample
            int sampleHandle = _audioEngine.GetOrLoadSample(_metronomeSampleName);

            // bring it to the playback clock, AND it's ps (position in seconds)
            long metronomePositionBytes = GetPositionBytes(nextBeat.PositionSeconds);
            int playbackPositionBytes = Bass.BASS_SampleGetChannel(sampleHandle, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_MONO);
            // If no channel can be obtained for the sample, the rest of this pass's beats are
            // skipped; the beat index has already moved past this one.
            if (playbackPositionBytes == 0) {
                return;
            }

            BASSFlag flags = BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_FILTER;
            _ = BassMix.BASS_Mixer_StreamAddChannelEx(_metronomeTrack.Mixer, playbackPositionBytes, flags, metronomePositionBytes, 0);

            nextBeat = _metronomeTrack.GetCurrentBeat(lookahead);
        }
    }

    private void BufferNote(PlaybackNote note, int trackMixerHandle) {
        int noteSampleHandle = _audioEngine.GetOrLoadSample(note.SampleName);

        long positionBytes = GetPositionBytes(note.PositionSeconds);
        // Notes that would fall before the mixer's start cannot be placed, so they are dropped.
        if (positionBytes < 0) {
            return;
        }

        int playbackPositionBytes = Bass.BASS_SampleGetChannel(noteSampleHandle, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_MONO);
        if (playbackPositionBytes == 0) {
            return;
        }

        Bass.BASS_ChannelSetAttribute(playbackPositionBytes, BASSAttribute.BASS_ATTRIB_VOL, note.Volume);

        BASSFlag flags = BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE | BASSFlag.BASS_MIXER_FILTER;
        _ = BassMix.BASS_Mixer_StreamAddChannelEx(trackMixerHandle, playbackPositionBytes, flags, positionBytes, 0);

        // The payload index travels through BASS as the sync's user value. StopMix clears the
        // list, so the callback checks bounds in case a stale index fires after a restart.
        int payloadReference;
        lock (_payloads) {
            payloadReference = _payloads.Count;
            _payloads.Add(new NotePlayedArgs {
                PlayedByRightHand = note.PlayedByRightHand,
                NoteAnimationId = note.AnimationId,
            });
        }
        Bass.BASS_ChannelSetSync(_mixer, BASSSync.BASS_SYNC_ONETIME, positionBytes, _notePlayedSync, payloadReference);
    }
    #endregion

    #region Note Animation Callback
    /// <summary>
    /// Preserves thread safety and heavy processing on main audio thread.
    /// </summary>
    private void NotePlayedSyncCallback(int handle, int channel, int data, nint user) {
        int noteReference = user.ToInt32();
        NotePlayedArgs noteArgs;
        lock (_payloads) {
            if (noteReference < 0 || noteReference >= _payloads.Count)
                return;

            noteArgs = _payloads[noteReference];
        }
        NotePlayed?.Invoke(noteArgs);
    }
    #endregion
}
