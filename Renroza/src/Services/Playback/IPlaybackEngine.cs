/*
 * Contract for starting, stopping, seeking and timing playback of a tablature editor's content,
 * with events that announce the start, the stop and played notes.
 */
using Renroza.ViewModels;

namespace Renroza.Services.Playback;

public interface IPlaybackEngine
{
    event Action<double> PlaybackStarting;
    event Action PlaybackStarted;
    event Action PlaybackStopped;
    event Action<NotePlayedArgs> NotePlayed;
    void StartPlayback(TablatureEditorViewModel editor);
    void StopPlayback();
    void UpdateSpeedRatio();
    void Seek(SplitSubdivision subdivision);
    bool IsPlaying();
    double GetPlaybackCurrentPosition();
    Vector3 PositionSecondsToVector(double positionSeconds);
}
