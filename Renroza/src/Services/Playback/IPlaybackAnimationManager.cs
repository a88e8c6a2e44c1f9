namespace Renroza.Services.Playback;

public interface IPlaybackAnimationManager
{
    event Action? AnimationStarting;
    event Action? AnimationStopped;
    event Action? RequestAnimationUpdate;
    event Action<NotePlayedArgs>? NotePlayed;
    /// <summary>
    /// Gives the animation's current progression on demand, alongside the update events; null
    /// while nothing plays.
    /// </summary>
    PlaybackAnimationProgression? GetCurrentProgression();
}
