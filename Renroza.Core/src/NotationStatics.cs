/*
 * Maps handpan strike notations, handpan parts and note types to one another and to the short
 * letters used in tablature. Most methods depend on the numeric layout of the enums rather than on
 * lookup tables. Ding, tonefield, shoulder and palm-mute notations sit at fixed offsets from one
 * another. Values below 61 mean the same thing in ENotation and EHandpanPart. The note-type checks
 * test ordered ranges. The two letter tables give a default convention and a notepan convention.
 */
namespace Renroza.Core
{
    public static class NotationStatics
    {
        /// <summary>
        /// The ghost-note bullet, shared so that both conventions print the same mark.
        /// </summary>
        public const string GhostNoteVisualNotation = "•";
        /// <summary>
        /// A notation with no entry here, such as a plain ding or a tonefield, gets an empty string
        /// from GetVisualNotation.
        /// </summary>
        private static Dictionary<ENotation, string> _defaultConvention = new Dictionary<ENotation, string>
        {
            { ENotation.PalmMute, "P" },
            { ENotation.PalmMute2, "P2" },
            { ENotation.PalmMute3, "P3" },

            { ENotation.DingTonefield, "d" },
            { ENotation.DingTonefield2, "d2" },
            { ENotation.DingTonefield3, "d3" },

            { ENotation.DingShoulder, "T" },
            { ENotation.DingShoulder2, "T2" },
            { ENotation.DingShoulder3, "T3" },

            { ENotation.Knock, "K" },
            { ENotation.Fist, "F" },
            { ENotation.GhostNote, "•" },
            { ENotation.TakSlap, "S" },
        };

        /// <summary>
        /// Same as the default table except that the letters for ding shoulder and tak slap are
        /// swapped: S for shoulder and T for slap.
        /// </summary>
        private static Dictionary<ENotation, string> _notepanConvention = new Dictionary<ENotation, string>
        {
            { ENotation.PalmMute, "P" },
            { ENotation.PalmMute2, "P2" },
            { ENotation.PalmMute3, "P3" },

            { ENotation.DingTonefield, "d" },
            { ENotation.DingTonefield2, "d2" },
            { ENotation.DingTonefield3, "d3" },

            { ENotation.DingShoulder, "S" },
            { ENotation.DingShoulder2, "S2" },
            { ENotation.DingShoulder3, "S3" },

            { ENotation.Knock, "K" },
            { ENotation.Fist, "F" },
            { ENotation.GhostNote, GhostNoteVisualNotation },
            { ENotation.TakSlap, "T" },
        };

        public static ENotation GetLinkedDingTonefield(this ENotation dingNotation)
        {
            return GetLinkedDingNotationCore(dingNotation, _dingToDingTonefield);
        }

        public static ENotation GetLinkedPalmMute(this ENotation dingNotation)
        {
            return GetLinkedDingNotationCore(dingNotation, _dingToPalmMute);
        }

        public static ENotation GetLinkedDingShoulder(this ENotation dingNotation)
        {
            return GetLinkedDingNotationCore(dingNotation, _dingToDingShoulder);
        }

        /// <summary>
        /// These offsets lead from Ding, Ding2 and Ding3 to their linked notations. The arithmetic
        /// below works only while ENotation keeps each family this far from the dings.
        /// </summary>
        private const byte _dingToDingTonefield = 3;
        private const byte _dingToDingShoulder = 120;
        private const byte _dingToPalmMute = 110;
        /// <summary>
        /// Any ding-family notation is first brought back to its ding by subtracting its own
        /// offset, and then the requested offset is added. For example, DingShoulder2 passed to
        /// GetLinkedPalmMute gives DingShoulder2 - 120 = Ding2, and Ding2 + 110 = PalmMute2.
        /// </summary>
        private static ENotation GetLinkedDingNotationCore(ENotation dingNotation, byte increment)
        {
            //Normalize first if its not a ding
            switch (dingNotation)
            {
                case ENotation.DingShoulder:
                case ENotation.DingShoulder2:
                case ENotation.DingShoulder3:
                    {
                        dingNotation -= _dingToDingShoulder;
                        goto case ENotation.Ding;
                    }
                case ENotation.DingTonefield:
                case ENotation.DingTonefield2:
                case ENotation.DingTonefield3:
                    {
                        dingNotation -= _dingToDingTonefield;
                        goto case ENotation.Ding;
                    }
                case ENotation.PalmMute:
                case ENotation.PalmMute2:
                case ENotation.PalmMute3:
                    {
                        dingNotation -= _dingToPalmMute;
                        goto case ENotation.Ding;
                    }
                // Anything outside the ding families has no linked notation and returns None.
                default:
                    return ENotation.None;
                case ENotation.Ding:
                case ENotation.Ding2:
                case ENotation.Ding3:
                    {
                        return dingNotation + increment;
                    }
            }
        }

        public static bool IsDingNotation(this ENotation notation)
        {
            // The range checks here and below assume that each family occupies a contiguous block
            // of ENotation values, from its first member to its last.
            return notation >= ENotation.Ding && notation <= ENotation.Ding3;
        }

        public static bool IsDingTonefieldNotation(this ENotation notation)
        {
            return notation >= ENotation.DingTonefield && notation <= ENotation.DingTonefield3;
        }

        public static bool IsPalmMuteNotation(this ENotation notation)
        {
            return notation >= ENotation.PalmMute && notation <= ENotation.PalmMute3;
        }

        public static bool IsDingShoulderNotation(this ENotation notation)
        {
            return notation >= ENotation.DingShoulder && notation <= ENotation.DingShoulder3;
        }

        public static bool IsTonefieldNotation(this ENotation notation)
        {
            return notation >= ENotation.Tonefield1 && notation <= ENotation.Tonefield50;
        }

        public static string GetVisualNotation(this ENotation notation, bool useNotepanNotationConvention)
        {
            // A notation missing from the chosen table returns an empty string instead of
            // throwing.
            var convention = useNotepanNotationConvention ? _notepanConvention : _defaultConvention;
            if (convention.ContainsKey(notation))
            {
                return convention[notation];
            }
            return string.Empty;
        }

        /// <summary>
        /// Only these three effects have a letter; every other effect displays as an empty string.
        /// </summary>
        private static Dictionary<NoteEffect, string> _noteEffectNotations = new Dictionary<NoteEffect, string>
        {
            { NoteEffect.Muted, "M" },
            { NoteEffect.FifthHarmonic, "H" },
            { NoteEffect.OctaveHarmonic, "O" },
        };

        public static string GetVisualNotation(this NoteEffect effect)
        {
            if (_noteEffectNotations.ContainsKey(effect))
            {
                return _noteEffectNotations[effect];
            }
            return string.Empty;
        }

        public static bool IsPercussiveSound(this EHandpanNoteType type)
        {
            // Relies on EHandpanNoteType placing every percussive type at or after DingTonefield.
            return type >= EHandpanNoteType.DingTonefield;
        }

        public static bool IsTakOrFist(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.TakSlap || type == EHandpanNoteType.Fist;
        }

        public static bool IsDingDomeOrTonefield(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.DingDome || type == EHandpanNoteType.DingTonefield;
        }

        public static bool IsDingDome(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.DingDome;
        }

        public static bool IsDingTonefield(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.DingTonefield;
        }

        public static bool IsNoteTonefield(this EHandpanNoteType type)
        {
            // Relies on the melodic tonefield types coming no later than BottomNote in
            // EHandpanNoteType.
            return type <= EHandpanNoteType.BottomNote;
        }

        public static bool IsCircleNote(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.CircleNote;
        }

        public static bool IsBottomNote(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.BottomNote;
        }

        public static bool IsMutantNote(this EHandpanNoteType type)
        {
            return type == EHandpanNoteType.MutantNote;
        }

        public static ENotation ToNotation(this EHandpanPart handpanNote)
        {
            // Parts at 61 or above have no ENotation counterpart and return None.
            if ((byte)handpanNote >= 61)
                return ENotation.None;

            //EHandpanNote and ENotation have same order
            return (ENotation)handpanNote;
        }

        public static EHandpanPart ToHandpanNote(this byte notation)
        {
            // Treats the raw byte as an ENotation value before converting it to a handpan part.
            return ToHandpanPart((ENotation)notation);
        }

        public static EHandpanPart ToHandpanPart(this ENotation notation)
        {
            byte val = (byte)notation;
            //Either tonefield or ding
            if (val < 61)
                return (EHandpanPart)val;

            // From 61 upward only these notations have a matching part: palm mutes map to ding
            // domes, shoulders to ding tonefields, and knocks to tak slaps. Any other value gives
            // None.
            switch (notation)
            {
                case ENotation.PalmMute: return EHandpanPart.DingDome;
                case ENotation.PalmMute2: return EHandpanPart.DingDome2;
                case ENotation.PalmMute3: return EHandpanPart.DingDome3;
                case ENotation.DingShoulder: return EHandpanPart.DingTonefield;
                case ENotation.DingShoulder2: return EHandpanPart.DingTonefield2;
                case ENotation.DingShoulder3: return EHandpanPart.DingTonefield3;
                case ENotation.RightKnock: return EHandpanPart.RightTakSlap;
                case ENotation.LeftKnock: return EHandpanPart.LeftTakSlap;
                default:
                    return EHandpanPart.None;
            }
        }

        /// <summary>
        /// The checks run in order from circle, mutant and bottom tonefields through ding parts,
        /// tak slaps and fists.
        /// </summary>
        public static EHandpanNoteType ToNoteType(this EHandpanPart part)
        {
            if (part >= EHandpanPart.Tonefield1 && part <= EHandpanPart.Tonefield15)
                return EHandpanNoteType.CircleNote;

            if (part >= EHandpanPart.MutantTonefield1 && part <= EHandpanPart.MutantTonefield15)
                return EHandpanNoteType.MutantNote;

            if (part >= EHandpanPart.BottomTonefield1 && part <= EHandpanPart.BottomTonefield20)
                return EHandpanNoteType.BottomNote;

            if (part >= EHandpanPart.DingDome && part <= EHandpanPart.DingDome3)
                return EHandpanNoteType.DingDome;

            if (part >= EHandpanPart.DingTonefield && part <= EHandpanPart.DingTonefield3)
                return EHandpanNoteType.DingTonefield;

            if (part == EHandpanPart.LeftTakSlap || part == EHandpanPart.RightTakSlap)
                return EHandpanNoteType.TakSlap;

            if (part == EHandpanPart.LeftFist || part == EHandpanPart.RightFist)
                return EHandpanNoteType.Fist;

            // A part outside every range, None included, is treated as a circle note.
            return EHandpanNoteType.CircleNote;
        }
    }
}
