/*
 * Note names mapped to MIDI note numbers in byte form, sharps only.
 */
namespace Renroza.Core
{
    /// <summary>
    /// Midi note number used in tabmaster
    /// </summary>
    public enum EMIDINote : byte
    {
        /// <summary>
        /// A0 is set to 21 and each later name adds one semitone, so C4 is 60, A4 is 69 and the
        /// last, Gsharp9, is 128.
        /// </summary>
        A0 = 21, Asharp0, B0, C1, Csharp1, D1, Dsharp1, E1, F1, Fsharp1, G1, Gsharp1, A1, Asharp1, B1, C2, Csharp2, D2, Dsharp2, E2, F2, Fsharp2, G2, Gsharp2, A2, Asharp2, B2,
        C3, Csharp3, D3, Dsharp3, E3, F3, Fsharp3, G3, Gsharp3, A3, Asharp3, B3, C4, Csharp4, D4, Dsharp4, E4, F4, Fsharp4, G4, Gsharp4, A4, Asharp4, B4, C5, Csharp5, D5,
        Dsharp5, E5, F5, Fsharp5, G5, Gsharp5, A5, Asharp5, B5, C6, Csharp6, D6, Dsharp6, E6, F6, Fsharp6, G6, Gsharp6, A6, Asharp6, B6, C7, Csharp7, D7, Dsharp7, E7, F7,
        Fsharp7, G7, Gsharp7, A7, Asharp7, B7, C8, Csharp8, D8, Dsharp8, E8, F8, Fsharp8, G8, Gsharp8, A8, Asharp8, B8, C9, Csharp9, D9, Dsharp9, E9, F9, Fsharp9, G9, Gsharp9
    }
}
