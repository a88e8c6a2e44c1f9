/*
 * Seventeen spellings, with sharps and flats both listed, so Csharp (1) and Dflat (2) are separate
 * values and not semitone numbers.
 */
namespace Renroza.Core
{
    public enum ENote : byte        // Note phonetic name
    {
        C = 0,
        Csharp,
        Dflat,
        D,
        Dsharp,
        Eflat,
        E,
        F,
        Fsharp,
        Gflat,
        G,
        Gsharp,
        Aflat,
        A,
        Asharp,
        Bflat,
        B
    }
}
