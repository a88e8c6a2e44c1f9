/*
 * Every individual handpan part as a byte enum, grouped into top tonefields, mutant tonefields,
 * bottom tonefields, dings and hand strikes. Values follow declaration order from None at 0, which
 * is where the trailing numbers come from.
 */
namespace Renroza.Core
{
    public enum EHandpanPart : byte
    {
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

        /// <summary>
        /// Mutant values start right after Tonefield15, so inserting a top tonefield would shift
        /// every later number.
        /// </summary>
        MutantTonefield1,      // 16
        MutantTonefield2,      // 17

        MutantTonefield3,      // 18

        MutantTonefield4,      // 19

        MutantTonefield5,      // 20

        MutantTonefield6,      // 21

        MutantTonefield7,      // 22

        MutantTonefield8,      // 23

        MutantTonefield9,      // 24

        MutantTonefield10,      // 25

        MutantTonefield11,      // 26

        MutantTonefield12,     // 27

        MutantTonefield13, // 28
        MutantTonefield14, // 29

        MutantTonefield15, // 30

        BottomTonefield1,     // 31
        BottomTonefield2,    // 32
        BottomTonefield3,  // 33
        BottomTonefield4,   // 34
        BottomTonefield5,  // 35
        BottomTonefield6,   // 36
        BottomTonefield7,  // 37
        BottomTonefield8,  // 38
        BottomTonefield9,  // 39
        BottomTonefield10, // 40

        BottomTonefield11, // 41
        BottomTonefield12, //42
        BottomTonefield13, //43
        BottomTonefield14, //44
        BottomTonefield15, //45
        BottomTonefield16, //46
        BottomTonefield17, //47
        BottomTonefield18, //48
        BottomTonefield19, //49
        BottomTonefield20, //50

        DingDome,        // 51
        /// <summary>
        /// DingDome2 has no number beside it; it is 52, between its neighbours.
        /// </summary>
        DingDome2,
        DingDome3,       // 53

        DingTonefield,  // 54
        DingTonefield2,  // 55
        DingTonefield3,  // 56
        RightFist,       // 57
        LeftFist,        // 58
        RightTakSlap,     // 59
        LeftTakSlap,      // 60
        /// <summary>
        /// MAX is 61, one past LeftTakSlap, and names no part itself.
        /// </summary>
        MAX
    }
}
