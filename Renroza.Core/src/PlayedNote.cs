namespace Renroza.Core
{
    /// <summary>
    /// Specify on what note of the handpan the note was played.
    /// This allows for faster more reliable auto notation of a performance
    /// </summary>
    public class PlayedNote
    {
        /// <summary>
        /// Which part of the handpan was struck, together with the hand that played it.
        /// </summary>
        public EHandpanPart HandpanNote;
        public bool IsPlayedByRightHand;
        public PlayedNote(EHandpanPart notation, bool playedByRightHand)
        {
            HandpanNote = notation;
            IsPlayedByRightHand = playedByRightHand;
        }
    }
}
