/*
 * Holds the shared music theory: note spellings and pitch values, chord and scale interval tables,
 * and a fixed list of candidate scales. Notes move between forms through numbers. An ENote maps to
 * a 0-11 pitch value with C as 0, adding an octave gives a MIDI-style number, and the
 * number-to-name helpers reverse this with a sharp-or-flat choice. Scale detection counts how many
 * of each candidate scale's pitch values appear in a set of notes. UseSharp turns those
 * candidates, plus an optional handpan name and ding, into a spelling choice. The display helpers
 * look names up in the notation and suffix tables.
 */
using Renroza.Core.Localization;

namespace Renroza.Core
{
    public static class MusicStatics
    {
        public static bool UseFlatSymbol = false;
        /// <summary>
        /// Picks the flat character used when the note-name dictionaries below build their flat
        /// entries: the Unicode flat sign when UseFlatSymbol is set, otherwise a lowercase b.
        /// </summary>
        private static char _flat => UseFlatSymbol ? '♭' : 'b';

        /// <summary>
        /// Each enharmonic pair has its own key, so Asharp gives "A#" and Bflat gives "Bb" even
        /// though both have pitch value 10. Looking up a note with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public static IReadOnlyDictionary<ENote, string> AlphabeticalNotation = new Dictionary<ENote, string>
        {
            { ENote.A, nameof(ENote.A) },
            { ENote.Asharp, $"{nameof(ENote.A)}#" },
            { ENote.Bflat, $"{nameof(ENote.B)}{_flat}" },
            { ENote.B, nameof(ENote.B) },
            { ENote.C, nameof(ENote.C) },
            { ENote.Csharp, $"{nameof(ENote.C)}#" },
            { ENote.Dflat, $"{nameof(ENote.D)}{_flat}" },
            { ENote.D, nameof(ENote.D) },
            { ENote.Dsharp, $"{nameof(ENote.D)}#" },
            { ENote.Eflat, $"{nameof(ENote.E)}{_flat}" },
            { ENote.E, nameof(ENote.E) },
            { ENote.F, nameof(ENote.F) },
            { ENote.Fsharp, $"{nameof(ENote.F)}#" },
            { ENote.Gflat, $"{nameof(ENote.G)}{_flat}" },
            { ENote.G, nameof(ENote.G) },
            { ENote.Gsharp, $"{nameof(ENote.G)}#" },
            { ENote.Aflat, $"{nameof(ENote.A)}{_flat}" },
        };

        /// <summary>
        /// Fixed-do syllable names with the same keys as AlphabeticalNotation, so the two
        /// conventions can be swapped for any note that either table holds.
        /// </summary>
        public static IReadOnlyDictionary<ENote, string> SyllabicNotation = new Dictionary<ENote, string>
        {
            { ENote.A, "La" },
            { ENote.Asharp, "La#" },
            { ENote.Bflat, $"Si{_flat}" },
            { ENote.B, "Si" },
            { ENote.C, "Do" },
            { ENote.Csharp, "Do#" },
            { ENote.Dflat, $"Ré{_flat}" },
            { ENote.D, "Ré" },
            { ENote.Dsharp, "Ré#" },
            { ENote.Eflat, $"Mi{_flat}" },
            { ENote.E, "Mi" },
            { ENote.F, "Fa" },
            { ENote.Fsharp, "Fa#" },
            { ENote.Gflat, $"Sol{_flat}" },
            { ENote.G, "Sol" },
            { ENote.Gsharp, "Sol#" },
            { ENote.Aflat, $"La{_flat}" },
        };

        /// <summary>
        /// Intervals are semitones above the root, and the root itself is not listed. For example,
        /// Major [4, 7] on C (0) gives E (4) and G (7), and Fifth [7] gives only G.
        /// </summary>
        public static List<ChordStructure> ChordStructures = new List<ChordStructure>
        {
            new (EChordType.Major, [4, 7]),
            new (EChordType.Minor, [3, 7]),
            new (EChordType.SeventhMinor, [3, 7, 10]),
            new (EChordType.SeventhMajor, [4, 7, 11]),
            new (EChordType.SeventhDominant, [4, 7, 10]),
            new (EChordType.Fifth, [7]),
            new (EChordType.MajorThird, [4]),
            new (EChordType.MinorThird, [3]),
            new (EChordType.Suspended2, [2, 7]),
            new (EChordType.Suspended4, [5, 7]),
        };
        /// <summary>
        /// GetChordName appends this suffix right after the root name. Major's empty suffix makes C
        /// major display as just "C", and C minor as "Cm".
        /// </summary>
        private static Dictionary<EChordType, string> _chordSuffix = new Dictionary<EChordType, string>
        {
            { EChordType.Major, "" },
            { EChordType.Minor, "m" },
            { EChordType.SeventhMinor, "m⁷" },
            { EChordType.SeventhMajor, "M⁷"  },
            { EChordType.SeventhDominant, "⁷" },
            { EChordType.Fifth, "⁵" },
            { EChordType.MinorThird, "m³" },
            { EChordType.MajorThird, "³" },
            { EChordType.Suspended2, "sus2" },
            { EChordType.Suspended4, "sus4" },
        };

        /// <summary>
        /// Each pattern lists the seven steps between neighbouring scale degrees and sums to 12.
        /// The Scale constructor uses only the first six steps, because the seventh step leads back
        /// to the root.
        /// </summary>
        public static Dictionary<EScale, List<int>> ScaleStructures = new Dictionary<EScale, List<int>>
        {
            { EScale.Major, [2, 2, 1, 2, 2, 2, 1] },
            { EScale.Minor, [2, 1, 2, 2, 1, 2, 2] },
            { EScale.HarmonicMinor, [2, 1, 2, 2, 1, 3, 1] },
        };
        /// <summary>
        /// Available scale for handpan tone generators
        /// </summary>
        public static List<Scale> Scales = new List<Scale>
        {
            new Scale(EScale.Major, ENote.F, false),
            new Scale(EScale.Major, ENote.E, true),
            new Scale(EScale.Major, ENote.G, true),
            new Scale(EScale.Major, ENote.A, true),
            new Scale(EScale.Major, ENote.D, true),
            new Scale(EScale.Major, ENote.Aflat, false),
            new Scale(EScale.Major, ENote.C, true),
            new Scale(EScale.Major, ENote.B, true),
            new Scale(EScale.Major, ENote.Fsharp, true),
            new Scale(EScale.Major, ENote.Dflat, false),
            new Scale(EScale.Major, ENote.Eflat, false),
            new Scale(EScale.Major, ENote.Bflat, false),

            new Scale(EScale.HarmonicMinor, ENote.C, true),
            new Scale(EScale.HarmonicMinor, ENote.G, true),
            new Scale(EScale.HarmonicMinor, ENote.Dflat, false),
            new Scale(EScale.HarmonicMinor, ENote.E, true),
            new Scale(EScale.HarmonicMinor, ENote.D, true),
            new Scale(EScale.HarmonicMinor, ENote.A, true),
            new Scale(EScale.HarmonicMinor, ENote.B, true),
            new Scale(EScale.HarmonicMinor, ENote.Fsharp, true),
            new Scale(EScale.HarmonicMinor, ENote.Aflat, false),
            new Scale(EScale.HarmonicMinor, ENote.Eflat, false),
            new Scale(EScale.HarmonicMinor, ENote.Bflat, false),
            new Scale(EScale.HarmonicMinor, ENote.F, false),
        };

        /// <summary>
        /// Scale-type names come from the Localization.Music resources; GetScaleName puts one after
        /// the root name.
        /// </summary>
        private static Dictionary<EScale, string> _scaleDisplayNames = new Dictionary<EScale, string>
        {
            { EScale.Major, Localization.Music.Scale_Major },
            { EScale.Minor, Localization.Music.Scale_Minor },
            { EScale.HarmonicMinor, Localization.Music.Scale_HarmonicMinor },
        };

        public static string GetNoteDisplayName(this MusicNote musicNote, NoteNameConvention noteNameConvention = NoteNameConvention.Alphabetical)
        {
            // The octave number is appended directly, so Csharp in octave 4 becomes "C#4", or
            // "Do#4" in the syllabic convention.
            return GetNoteDisplayName(musicNote.Note, noteNameConvention) + musicNote.Octave;
        }

        public static string GetNoteDisplayName(this ENote note, NoteNameConvention noteNameConvention = NoteNameConvention.Alphabetical)
        {
            // Any convention other than Syllabic falls through to the alphabetical names.
            switch (noteNameConvention)
            {
                case NoteNameConvention.Syllabic:
                    return SyllabicNotation[note];
                case NoteNameConvention.Alphabetical:
                default:
                    return AlphabeticalNotation[note];
            }
        }

        public static string GetChordName(this ENote note, EChordType chordType, NoteNameConvention noteNameConvention = NoteNameConvention.Alphabetical)
        {
            switch (noteNameConvention)
            {
                case NoteNameConvention.Syllabic:
                    // In the syllabic convention, chord types at or after Suspended2 in
                    // EChordType's order get a space before the suffix ("Do sus2"), and earlier
                    // types are joined directly ("Dom"). The alphabetical branch never adds a
                    // space ("Csus2").
                    return chordType >= EChordType.Suspended2 ? SyllabicNotation[note] + " " + _chordSuffix[chordType] : SyllabicNotation[note] + _chordSuffix[chordType];
                case NoteNameConvention.Alphabetical:
                default:
                    return AlphabeticalNotation[note] + _chordSuffix[chordType];
            }
        }

        public static string GetScaleName(this ENote note, EScale scale, NoteNameConvention noteNameConvention = NoteNameConvention.Alphabetical)
        {
            // For example, D with the syllabic convention gives "Ré" followed by a space and the
            // localized scale-type name.
            return GetNoteDisplayName(note, noteNameConvention) + " " + _scaleDisplayNames[scale];
        }

        /// <summary>
        /// Folds any value into 0-11 by adding or subtracting 12 repeatedly; 14 becomes 2 and -1
        /// becomes 11. The number of loop passes grows with the size of the value.
        /// </summary>
        public static int NormalizeNoteValueOrInterval(int noteValue)
        {
            while (noteValue > 11)
            {
                noteValue -= 12;
            }
            while (noteValue < 0)
            {
                noteValue += 12;
            }
            return noteValue;
        }

        /// <summary>
        /// Returns the notevalue of C4/C5 (no octave) as 0, and the other notes in increasing order within the octave
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        public static int GetNumericValue(this ENote note)
        {
            // Enharmonic spellings share a value, so Csharp and Dflat both give 1. A value outside
            // the listed members returns 0, the same as C.
            switch (note)
            {
                case ENote.C:
                    return 0;
                case ENote.Csharp:
                    return 1;
                case ENote.Dflat:
                    return 1;
                case ENote.D:
                    return 2;
                case ENote.Dsharp:
                    return 3;
                case ENote.Eflat:
                    return 3;
                case ENote.E:
                    return 4;
                case ENote.F:
                    return 5;
                case ENote.Fsharp:
                    return 6;
                case ENote.Gflat:
                    return 6;
                case ENote.G:
                    return 7;
                case ENote.Gsharp:
                    return 8;
                case ENote.Aflat:
                    return 8;
                case ENote.A:
                    return 9;
                case ENote.Asharp:
                    return 10;
                case ENote.Bflat:
                    return 10;
                case ENote.B:
                    return 11;
                default:
                    return default;
            }
        }

        public static int GetNumericValue(this MusicNote musicNote)
        {
            return GetNumericValue(musicNote.Note, musicNote.Octave);
        }

        public static int GetNumericValue(this ENote note, int octave)
        {
            int noteValue = MusicStatics.GetNumericValue(note);
            // Matches MIDI numbering with C4 at 60: A in octave 4 gives 4 * 12 + 9 + 12 = 69, and
            // C in octave 0 gives 12.
            return ((octave * 12) + noteValue) + 12;
        }

        public static EMIDINote GetMIDINote(this MusicNote musicNote)
        {
            int noteNumber = musicNote.GetNumericValue();
            // Values below 21 or above 128 are rejected, and an attached debugger stops here
            // before the exception is thrown.
            if (noteNumber < 21 || noteNumber > 128)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();

                throw new System.Exception("Note number outside of the MIDI range");
            }

            // The value has already passed the range check, so casting it through byte does not
            // lose any digits.
            return (EMIDINote)(byte)noteNumber;
        }

        /// <summary>
        /// Get the Note+Octave at a given note number
        /// </summary>
        /// <param name="noteNumber"></param>
        /// <returns></returns>
        public static MusicNote ToMusicNote(this int noteNumber, bool useSharp)
        {
            // The range check makes noteNumber at least 21, so after subtracting 12 the value is
            // at least 9. That keeps the division and the remainder non-negative.
            if (noteNumber < 21 || noteNumber > 128)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();

                throw new System.Exception("Note number outside of the MIDI range");
            }

            // Reverses GetNumericValue. For 61: 61 - 12 = 49, octave 49 / 12 = 4, pitch 49 % 12 =
            // 1, giving Csharp4 or Dflat4 depending on useSharp.
            noteNumber -= 12;
            var octave = noteNumber / 12;
            return new MusicNote(ToNoteName(noteNumber % 12, useSharp), octave);
        }

        /// <summary>
        /// Get the Note name at a given note number in the 0-11 range.
        /// Note that 0 isn't the beginning of the Octave, it's C0 (1st C on a keyboard)
        /// </summary>
        /// <param name="noteNumber"></param>
        /// <returns></returns>
        public static ENote ToNoteName(this int noteNumber, bool useSharp)
        {
            // Natural notes ignore useSharp. Only the five black-key values switch between their
            // sharp and flat spellings.
            switch (noteNumber)
            {
                case 0:
                    return ENote.C;
                case 1:
                    return useSharp ? ENote.Csharp : ENote.Dflat;
                case 2:
                    return ENote.D;
                case 3:
                    return useSharp ? ENote.Dsharp : ENote.Eflat;
                case 4:
                    return ENote.E;
                case 5:
                    return ENote.F;
                case 6:
                    return useSharp ? ENote.Fsharp : ENote.Gflat;
                case 7:
                    return ENote.G;
                case 8:
                    return useSharp ? ENote.Gsharp : ENote.Aflat;
                case 9:
                    return ENote.A;
                case 10:
                    return useSharp ? ENote.Asharp : ENote.Bflat;
                case 11:
                    return ENote.B;
                default:
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();

                    throw new System.Exception("Note number must be normalized in the 0-11 range (inclusive)");
            }
        }

        /// <summary>
        /// WARNING : this function is fragile, if the noteValue is in the 0-11 range its already normalized but using the function again won't break anything
        /// Recommend using it by default.
        /// </summary>
        /// <param name="noteValue"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static int AddInterval_Normalized(this int noteValue, int interval)
        {
            // Adds an interval and folds the sum back into 0-11; for example, 10 + 5 = 15 becomes
            // 3.
            return NormalizeNoteValueOrInterval(noteValue + interval);
        }

        /// <summary>
        /// Get the interval in increasing order from current value, to the given value, in the 0-11 range
        /// </summary>
        /// <param name="note"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static int GetInterval_Normalized(this ENote note, ENote other)
        {
            // Compares pitch values only, so spelling makes no difference. A (9) to C (0) gives 3,
            // the distance upward from A to C.
            return GetInterval_Normalized(note.GetNumericValue(), other.GetNumericValue());
        }

        /// <summary>
        /// WARNING : this function is fragile, if the noteValue or otherValue is in the 0-11 range its already normalized but using the function again won't break anything
        /// </summary>
        /// <param name="noteValue"></param>
        /// <param name="otherValue"></param>
        /// <returns></returns>
        public static int GetInterval_Normalized(this int noteValue, int otherValue)
        {
            //If the move is "above" the current value, we normalize
            while (otherValue < noteValue)
            {
                // Lifts the target above the start. With noteValue 9 and otherValue 0, the target
                // becomes 12 and the result is 3.
                otherValue += 12;
            }

            //If it goes 12 steps or more, its a decrement
            while (otherValue >= noteValue + 12)
            {
                // Pulls down targets that are an octave or more above the start. With noteValue 2
                // and otherValue 25, the target becomes 13 and the result is 11. After both loops
                // the result is always in 0-11.
                otherValue -= 12;
            }

            //semitones diff is negative when moving the selector down
            return otherValue - noteValue;
        }

        public static string GetIntervalName(this ENote note, ENote other)
        {
            // Names the upward interval from note to other, so A to C gives "3m".
            return GetIntervalName(GetInterval_Normalized(note, other));
        }

        /// <summary>
        /// WARNING : the name assumes that proper normalization is done before removing intervals above the octave
        /// </summary>
        public static string GetIntervalName(this int semitones)
        {
            //Remove all octaves above the 0-11 range
            while (semitones >= 12)
            {
                // Only values of 12 or more are folded; 15 becomes 3 and is named "3m".
                semitones -= 12;
            }

            // The names give the scale degree, with "m" for minor and "dim5" for the tritone. A
            // negative value reaches the default branch and returns an empty string.
            switch (semitones)
            {
                case 0:
                    return "1";
                case 1:
                    return "2m";
                case 2:
                    return "2";
                case 3:
                    return "3m";
                case 4:
                    return "3";
                case 5:
                    return "4";
                case 6:
                    return "dim5";
                case 7:
                    return "5";
                case 8:
                    return "6m";
                case 9:
                    return "6";
                case 10:
                    return "7m";
                case 11:
                    return "7";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Note that the scales returned depend on the root note. 
        /// Specific situtations like the scales of Hindi.Bohemian Dorian are handled in SmartAlteration
        /// </summary>
        /// <param name="notes"></param>
        /// <returns></returns>
        public static List<Scale> FindScales(IEnumerable<ENote> notes)
        {
            // Reduces each note to its 0-11 pitch value, so the spelling of the input does not
            // affect matching.
            var notesValues = notes.Select(x => x.GetNumericValue()).ToList();
            return FindScales(notesValues);
        }

        /// <summary>
        /// For every candidate in Scales, counts how many of its seven pitch values appear in the
        /// input. Repeated input values do not raise the count, and values outside 0-11 never
        /// match.
        /// </summary>
        public static List<Scale> FindScales(IEnumerable<int> values)
        {
            var highestFound = 0;
            var foundScales = new List<Scale>();
            foreach (var scale in Scales)
            {
                var found = 0;
                foreach (var note in scale.NotesValues)
                {
                    if (values.Contains(note))
                    {
                        ++found;
                    }
                }

                // The first scale whose seven values are all present is returned alone. For C D E
                // F G A B, F major scores 6 because Bb is missing, and C major scores 7 and is
                // returned.
                if (found == scale.Notes.Count)
                {
                    foundScales.Clear();
                    foundScales.Add(scale);
                    return foundScales;
                }
                else if (found >= highestFound)
                {
                    if (found > highestFound)
                        foundScales.Clear();

                    highestFound = found;
                    foundScales.Add(scale);
                }
            }

            return foundScales;
        }

        /// <summary>
        /// Used to solve ambiguity when using the SmartAlteration
        /// </summary>
        /// <param name="handpanName"></param>
        /// <param name="ding"></param>
        /// <returns></returns>
        public static Scale? GetScaleFromHandpanName(string handpanName, ENote ding)
        {
            // Single names are matched as whole words in the word set. Two-word names such as "low
            // pygmy" are matched as substrings of the lowercased full name. The branches are tried
            // in order and the first match wins.
            handpanName = handpanName.ToLower();
            var handpanWords = handpanName.Split(" ", StringSplitOptions.RemoveEmptyEntries).ToHashSet();
            var dingValue = ding.GetNumericValue();
            var root = -1;
            var scaleType = EScale.Major;

            //All have in common the last note being C instead of A
            if (handpanWords.Contains("kurd") || handpanWords.Contains("amara") || handpanWords.Contains("ursa") || handpanName.Contains("low pygmy"))
            {
                // These names are taken as minor layouts on the ding, so the root is the relative
                // major three semitones up. A D ding (2) gives 5, which is F major.
                root = dingValue.AddInterval_Normalized(3);

            }
            else if (handpanWords.Contains("pygmy"))
            {
                //We don't need to set Db since no handpans use Hindi in a minor key
                root = ding == ENote.Csharp ? 13 : dingValue.AddInterval_Normalized(3);
            }
            else if (handpanWords.Contains("aegean"))
            {
                // The root is a fifth above the ding; a C ding (0) gives 7, which is G major.
                root = dingValue.AddInterval_Normalized(7);
            }
            else if (handpanWords.Contains("ashakiran") || handpanWords.Contains("sabye") || handpanName.Contains("ysha savita"))
            {
                root = dingValue;
            }
            else if (handpanWords.Contains("hijaz") || handpanName.Contains("harmonic lora"))
            {
                root = dingValue;
                // Hijaz-type names keep the ding as the root but select the harmonic minor scale
                // instead of major.
                scaleType = EScale.HarmonicMinor;
            }

            // A name with no recognised keyword leaves root at -1 and returns no scale.
            if (root < 0)
                return null;

            // Matches by pitch value, so whichever spelling Scales lists for that value is the one
            // returned.
            return Scales.FirstOrDefault(s => s.RootNote.GetNumericValue() == root && s.ScaleType == scaleType);
        }

        public static EChordCategory GetChordCategory(this EChordType chordType)
        {
            // Groups the specific chord types into broader categories. A chord type not listed
            // here throws NotImplementedException.
            switch (chordType)
            {
                case EChordType.Major:
                    return EChordCategory.Major;
                case EChordType.Minor:
                    return EChordCategory.Minor;
                case EChordType.SeventhMinor:
                case EChordType.SeventhMajor:
                case EChordType.SeventhDominant:
                    return EChordCategory.Seventh;
                case EChordType.Fifth:
                    return EChordCategory.Fifth;
                case EChordType.MinorThird:
                case EChordType.MajorThird:
                    return EChordCategory.Third;
                case EChordType.Suspended2:
                    return EChordCategory.Suspended2;
                case EChordType.Suspended4:
                    return EChordCategory.Suspended4;
                default:
                    throw new NotImplementedException();
            }
        }

        public static ENote TuneUp(this ENote note)
        {
            // Moves one semitone up within the octave, always spelling black-key results with
            // sharps, so both Dflat and C give Csharp and D respectively. B wraps to C, and the
            // octave does not change.
            switch (note)
            {
                case ENote.C:
                    return ENote.Csharp;
                case ENote.Csharp:
                    return ENote.D;
                case ENote.Dflat:
                    return ENote.D;
                case ENote.D:
                    return ENote.Dsharp;
                case ENote.Dsharp:
                    return ENote.E;
                case ENote.Eflat:
                    return ENote.E;
                case ENote.E:
                    return ENote.F;
                case ENote.F:
                    return ENote.Fsharp;
                case ENote.Fsharp:
                    return ENote.G;
                case ENote.Gflat:
                    return ENote.G;
                case ENote.G:
                    return ENote.Gsharp;
                case ENote.Gsharp:
                    return ENote.A;
                case ENote.Aflat:
                    return ENote.A;
                case ENote.A:
                    return ENote.Asharp;
                case ENote.Asharp:
                    return ENote.B;
                case ENote.Bflat:
                    return ENote.B;
                case ENote.B:
                    return ENote.C;
                default:
                    throw new Exception();
            }
        }

        public static ENote TuneDown(this ENote note)
        {
            // Moves one semitone down, again spelling black-key results with sharps; E gives
            // Dsharp. C wraps to B, and the octave does not change.
            switch (note)
            {
                case ENote.C:
                    return ENote.B;
                case ENote.Csharp:
                    return ENote.C;
                case ENote.Dflat:
                    return ENote.C;
                case ENote.D:
                    return ENote.Csharp;
                case ENote.Dsharp:
                    return ENote.D;
                case ENote.Eflat:
                    return ENote.D;
                case ENote.E:
                    return ENote.Dsharp;
                case ENote.F:
                    return ENote.E;
                case ENote.Fsharp:
                    return ENote.F;
                case ENote.Gflat:
                    return ENote.F;
                case ENote.G:
                    return ENote.Fsharp;
                case ENote.Gsharp:
                    return ENote.G;
                case ENote.Aflat:
                    return ENote.G;
                case ENote.A:
                    return ENote.Gsharp;
                case ENote.Asharp:
                    return ENote.A;
                case ENote.Bflat:
                    return ENote.A;
                case ENote.B:
                    return ENote.Asharp;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Decides the spelling for a set of notes in this order: no candidate scales returns
        /// fallback; a single candidate returns its flag; otherwise the handpan name is used if it
        /// names one of the candidates; otherwise the majority vote decides.
        /// </summary>
        public static bool UseSharp(HashSet<ENote> notes, ENote? ding, string handpanName, bool fallback)
        {
            var scales = FindScales(notes);
            if (scales.Count == 0) return fallback;
            if (scales.Count == 1) return scales.First().UseSharp;

            //Special scale, useful for amara/thing+
            if (!string.IsNullOrEmpty(handpanName) && ding.HasValue)
            {
                var scaleFromName = GetScaleFromHandpanName(handpanName, ding.Value);
                // The scale from the name is used only when it is also among the detected
                // candidates. This keeps a name keyword from overriding the notes actually
                // present.
                if (scaleFromName != null && scales.Any(s => s.Equals(scaleFromName)))
                    return scaleFromName.UseSharp;
            }

            var sharp = 0;
            var flat = 0;
            foreach (var scale in scales)
            {
                if (scale.UseSharp) ++sharp;
                else ++flat;
            }

            // Each candidate scale casts one vote. With 3 sharp and 2 flat candidates the result
            // is true, and a tie returns fallback.
            if (sharp == flat) return fallback;
            return sharp > flat;
        }

        public static bool IsFlat(this ENote note)
        {
            // Only the five flat spellings return true; natural notes and sharps return false.
            return note switch
            {
                ENote.Dflat or ENote.Eflat or ENote.Gflat or ENote.Aflat or ENote.Bflat => true,
                _ => false,
            };
        }

        public static bool IsSharp(this ENote note)
        {
            // Only the five sharp spellings return true; natural notes and flats return false.
            return note switch
            {
                ENote.Csharp or ENote.Dsharp or ENote.Fsharp or ENote.Gsharp or ENote.Asharp => true,
                _ => false,
            };
        }

        public static ENote UpdateAlteration(this ENote note, bool useSharp)
        {
            // Respells a black-key note as its enharmonic equivalent in the requested direction,
            // so Bflat with useSharp becomes Asharp. Natural notes and notes already spelled in
            // that direction are returned unchanged.
            if (useSharp)
            {
                return note switch
                {
                    ENote.Dflat => ENote.Csharp,
                    ENote.Eflat => ENote.Dsharp,
                    ENote.Gflat => ENote.Fsharp,
                    ENote.Aflat => ENote.Gsharp,
                    ENote.Bflat => ENote.Asharp,
                    _ => note,
                };
            }
            else
            {
                return note switch
                {
                    ENote.Csharp => ENote.Dflat,
                    ENote.Dsharp => ENote.Eflat,
                    ENote.Fsharp => ENote.Gflat,
                    ENote.Gsharp => ENote.Aflat,
                    ENote.Asharp => ENote.Bflat,
                    _ => note,
                };
            }
        }
    }
}
