/*
 * Byte values for tab rows. Fifty numbered tonefields, three dings, their tonefields and fist and
 * tak-slap strikes form a dense run. Percussive and technique marks follow at fixed higher values.
 */
namespace Renroza.Core
{
    // "Notation" is an individual "note on the paper", aka a row in a tab.
    public enum ENotation : byte
    {
        /// <summary>
        /// None is 0 and Tonefield1 to Tonefield50 are 1 to 50, so a tonefield's number equals its
        /// value.
        /// </summary>
        None,
        Tonefield1,
        Tonefield2,
        Tonefield3,
        Tonefield4,
        Tonefield5,
        Tonefield6,
        Tonefield7,
        Tonefield8,
        Tonefield9,
        Tonefield10,
        Tonefield11,
        Tonefield12,
        Tonefield13,
        Tonefield14,
        Tonefield15,
        Tonefield16,
        Tonefield17,
        Tonefield18,
        Tonefield19,
        Tonefield20,
        Tonefield21,
        Tonefield22,
        Tonefield23,
        Tonefield24,
        Tonefield25,
        Tonefield26,
        Tonefield27,
        Tonefield28,
        Tonefield29,
        Tonefield30,
        Tonefield31,
        Tonefield32,
        Tonefield33,
        Tonefield34,
        Tonefield35,
        Tonefield36,
        Tonefield37,
        Tonefield38,
        Tonefield39,
        Tonefield40,
        Tonefield41,
        Tonefield42,
        Tonefield43,
        Tonefield44,
        Tonefield45,
        Tonefield46,
        Tonefield47,
        Tonefield48,
        Tonefield49,
        Tonefield50,
        Ding,
        Ding2,
        Ding3,
        DingTonefield,
        DingTonefield2,
        DingTonefield3,
        RightFist,
        LeftFist,
        RightTakSlap,
        LeftTakSlap,
        /// <summary>
        /// Counting on from Ding at 51 puts LeftTakSlap at 60 and END_RegularNotation at 61.
        /// </summary>
        END_RegularNotation, // convention. this isn't a note/row.
        /// <summary>
        /// From here the values are explicit, so adding members above this point does not move
        /// them.
        /// </summary>
        GhostNote = 150,
        TakSlap = 151,
        Knock = 152,
        Fist = 153,

        PalmMute = 161,
        PalmMute2 = 162,
        PalmMute3 = 163,

        DingShoulder = 171,
        DingShoulder2 = 172,
        DingShoulder3 = 173,
        RightKnock = 180,
        LeftKnock = 181,

        /// <summary>
        /// Names that TablatureNote and SplitSubdivision use, kept as they are written there.
        /// </summary>
        Handpan_Fingerroll_Gýý = 200,
        /// <summary>
        /// Members after the explicit 200 count up from it: Handpan_Gýý_R is 201 and Handpan_Dd3 is
        /// 209.
        /// </summary>
        Handpan_Gýý_R,
        Handpan_Gýý_L,
        Handpan_Fingerroll_Aaa,
        Handpan_Aaa_R,
        Handpan_Aaa_L,
        Handpan_Fingerroll_C3,
        Handpan_C3_R,
        Handpan_C3_L,
        Handpan_Dd3
    }
}
