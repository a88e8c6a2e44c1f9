/*
 * Shared numeric values for playback and audio, and fixed course name strings.
 */
namespace Renroza.Core
{
    public static class Const
    {
        public const float Playback_LoopEndTimeMargin = 0.003f;   // 3ms for the loop end note to fade out

        public const float Audio_VolumeCoeff = 1.8f;
        public const int Audio_BaseVolume = 50;
    }



    /// <summary>
    /// Course names are plain string constants, so any comparison with them must match character
    /// for character.
    /// </summary>
    public static class CourseStrings
    {
        public const string MMM = "Jane Doe Lessons";
        public const string Playalongs = "Handpan Fundamentals - Playalongs";
        public const string PatternLibrary = "Handpan Fundamentals - Pattern Library";
        public const string MTH = "Rhythm Path Course";
        public const string Renroza = "Renroza";
        public const string FullAccess = "FullAccess";
    }
}
