namespace Renroza.Services.Audio;

/// <summary>
/// Percussive strokes that have a sample of their own, whatever the handpan.
/// </summary>
public enum PercussiveSound
{
    Slap,
    Knock,
    GhostNote,
}
