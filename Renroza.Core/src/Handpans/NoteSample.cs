using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Renroza.Core.Handpans
{
    /// <summary>
    /// A music note that also records whether it is a ding pitch.
    /// </summary>
    public class NoteSample : MusicNote
    {
        public bool IsDingPitch { get; set; }

        public NoteSample(ENote noteName, int octave, bool isDingPitch) : base(noteName, octave)
        {
            IsDingPitch = isDingPitch;
        }

        /// <summary>
        /// Adds IsDingPitch to the comparison. This is an overload, not an override, so
        /// object.Equals and GetHashCode are unaffected.
        /// </summary>
        public bool Equals(NoteSample other)
        {
            if (other == null)
                return false;

            return Note == other.Note && Octave == other.Octave && IsDingPitch == other.IsDingPitch;
        }
    }
}
