using Renroza.ViewModels;

namespace Renroza.Services.Audio;

/// <summary>
/// Note preview and the sample cache that playback and encoding draw on.
/// </summary>
public interface IAudioEngine
{
    /// <summary>
    /// The handle of the named embedded sample, loaded on first use; 0 when it cannot be loaded.
    /// </summary>
    int GetOrLoadSample(string sampleName);
    void Play(NoteSampleViewModel sample, float volume = 0.7f);
    void Play(string sampleName, float volume = 1f);
    void DisposeResources();
}
