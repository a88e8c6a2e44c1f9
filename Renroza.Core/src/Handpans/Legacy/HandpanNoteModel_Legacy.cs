using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Renroza.Core.Handpans.Legacy
{
    /// The HandpanModel and HandpanNote classes are the ones sent to the API, whereas TrackHandpan and Renroza classes are used locally in various cases. (playing, classique editing, etc...)
    /// Due to the differences in needs in custom tabs/handpans, localization, persistence and piano, several classes exist and migration from one to another is done when the HandpanModel is loaded from a file on the device   or    sent to the server.
    /// Never saved locally in this format.
    public class HandpanNoteModel_Legacy
    {
        public int Id { get; set; }
        public bool IsRegularNote { get; set; }

        public bool IsDingPitch { get; set; }
        public string? NoteNumber { get; set; }
        public string? NotePitch { get; set; }

        // Navigation properties
        public int HandpanModelId { get; set; }
        public virtual HandpanModel_Legacy? HandpanModel { get; set; }
    }

    public class HandpanModel_Legacy
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Scale { get; set; }
        public bool IsFavorite { get; set; }

        public int RingNotesPosition { get; set; }

        // Navigation property
        public virtual ICollection<HandpanNoteModel_Legacy> Notes { get; set; }

        public int NumberOfRingNotes { get; set; }
        public int NumberOfDingNotes { get; set; }
        public int NumberOfMutantNotes { get; set; }
        public int BottomLayoutIndex { get; set; }

        /// <summary>
        /// Migrate from the old handpan model and model to make it comptabile with the latest features such as Vol tab that handles custom handpans without a HandpanModel 
        /// </summary>
        public TrackHandpan MigrateToNewModel()
        {
            TrackHandpan newHandpanModel = new TrackHandpan()
            {
                Name = this.Name,
                UseCustomNumbering = false,
                IsFirstNoteCentered = this.RingNotesPosition == 0,
                MutantNotesLayoutId = this.NumberOfMutantNotes
            };

            IEnumerable<HandpanNote> dings = HandpanNotesGenerator.GetDings(NumberOfDingNotes, NumberOfMutantNotes);
            foreach (HandpanNote ding in dings)
            {
                newHandpanModel.Notes.Add(ding);
            }

            AddCircleNotes(newHandpanModel);
            AddMutantNotes(newHandpanModel);
            AddBottomNotes(newHandpanModel);

            IEnumerable<HandpanNote> percussives = HandpanNotesGenerator.GetPercussiveSounds(NumberOfRingNotes, newHandpanModel.IsFirstNoteCentered, NumberOfDingNotes, NumberOfMutantNotes);
            foreach (HandpanNote percussive in percussives)
            {
                newHandpanModel.Notes.Add(percussive);
            }

            // Apply custom notations.
            int noteNumber = 1;
            // Tonefields are numbered 1, 2, 3, ... in list order, and ding domes get "D". These
            // strings are what legacy NoteNumber values must match.
            foreach (var handpan in newHandpanModel.Notes)
            {
                if (handpan.IsNoteTonefield())
                {
                    handpan.CustomNotation = noteNumber.ToString();
                    noteNumber ++;
                }
                else if (handpan.IsDingDome())
                {
                    handpan.CustomNotation = "D";
                }
            }

            // Apply notes and octaves and other settings
            var fa = MusicStatics.AlphabeticalNotation;
            foreach (HandpanNoteModel_Legacy note in this.Notes)
            {
                // Single throws if a legacy NoteNumber matches no generated note or more than one.
                // It also throws if NotePitch is null or too short to split.
                var handpanMatchCandidate = newHandpanModel.Notes.Single(x => x.CustomNotation == note.NoteNumber);
                // NotePitch is expected to end in a single octave digit, for example "Bb3".
                // Int32.Parse throws if that last character is not a digit.
                string octave = note.NotePitch.Substring(note.NotePitch.Length - 1);
                handpanMatchCandidate.Octave = Int32.Parse(octave);
                handpanMatchCandidate.IsDingPitch = note.IsDingPitch;

                // Find our note number
                string notePitch = note.NotePitch.Substring(0, note.NotePitch.Length - 1);
                // "Bb" is mapped explicitly to Bflat. A name found in neither this check nor the
                // alphabetical table leaves NoteName unchanged.
                if (notePitch.Equals("Bb")) // Special case for Bflat/Asharp only because sometimes we notate the note "B flat".
                {
                    handpanMatchCandidate.NoteName = ENote.Bflat;
                }
                else
                {
                    foreach (var pair in fa)
                    {
                        if (String.Equals(pair.Value, notePitch))
                        {
                            handpanMatchCandidate.NoteName = pair.Key;
                            break;
                        }
                    }
                }
            }

            // Bottom notes are resized last, once their pitches are known, because diameter
            // depends on pitch.
            foreach (var note in newHandpanModel.Notes)
            {
                note.BottomNote_SizeAccordingToMusicNote();
            }

            return newHandpanModel;
        }



        private void AddCircleNotes(TrackHandpan model)
        {
            IEnumerable<HandpanNote> circleNotes = HandpanNotesGenerator.GetCircleNotes(NumberOfRingNotes, model.IsFirstNoteCentered);
            foreach (HandpanNote circleNote in circleNotes)
            {
                model.Notes.Add(circleNote);
            }
        }

        private void AddBottomNotes(TrackHandpan model)
        {
            foreach (HandpanNote bottomNote in HandpanNotesGenerator.GetBottomNotes_Legacy(BottomLayoutIndex))
            {
                model.Notes.Add(bottomNote);
            }
        }

        private void AddMutantNotes(TrackHandpan model)
        {
            List<HandpanNote> notes = HandpanNotesGenerator.GetMutantNotes(NumberOfMutantNotes, NumberOfDingNotes);

            // With dings and an odd number of ring notes, neighboring mutants switch positions.
            bool isEven = NumberOfRingNotes % 2 == 0;
            // Only mutant counts from 2 to 5 are swapped pairwise. Other counts, and every case
            // without dings or with an even ring count, keep the generator's order.
            if (NumberOfDingNotes > 0 && !isEven)
            {
                switch( NumberOfMutantNotes)
                {
                    case 2:
                        model.Notes.Add(notes[1]);
                        model.Notes.Add(notes[0]);
                        return;
                    case 3:
                        model.Notes.Add(notes[1]);
                        model.Notes.Add(notes[0]);
                        model.Notes.Add(notes[2]);
                        return;
                    case 4:
                        model.Notes.Add(notes[1]);
                        model.Notes.Add(notes[0]);
                        model.Notes.Add(notes[3]);
                        model.Notes.Add(notes[2]);
                        return;
                    case 5:
                        model.Notes.Add(notes[1]);
                        model.Notes.Add(notes[0]);
                        model.Notes.Add(notes[3]);
                        model.Notes.Add(notes[2]);
                        model.Notes.Add(notes[4]);
                        return;
                }
            }

            foreach (var note in notes)
            {
                model.Notes.Add(note);
            }
        }
    }
}
