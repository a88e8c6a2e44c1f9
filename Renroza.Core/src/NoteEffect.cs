/*
 * Byte-backed note effects, with None at 0 as the default.
 */
namespace Renroza.Core
{
    public enum NoteEffect : byte
    {
        None,
        Muted,
        FifthHarmonic,
        OctaveHarmonic
    }
}
