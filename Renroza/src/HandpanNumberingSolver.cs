/*
 * Assigns each handpan note a Notation label such as "D", "D2", "3" or "B1" according to a
 * numbering convention. HandpanNumbering picks a solver for the convention, reading it from the
 * editor settings when none is given. The solver keeps the non-percussive notes in a field, and
 * its SetNumberingCore override labels them. The base class also serves as the comparer, sorting
 * notes by sample value, low first and missing samples last, then by position on the drawing.
 */
using System.Collections.Generic;
using System.Linq;
using Renroza.Core;
using Renroza.ViewModels;

namespace Renroza
{
    /// <summary>
    /// Numbers the notes of a handpan with the solver of the chosen convention.
    /// </summary>
    public static class HandpanNumbering
    {
        public static void SetNumbering(IEnumerable<Renroza.ViewModels.HandpanNoteViewModel> notes)
        {
            // Resolves the convention from EditorSettingsViewModel through the IoC container on
            // every call.
            SetNumbering(notes, Services.IoC.Get<ViewModels.EditorSettingsViewModel>().NumberingConvention);
        }

        public static void SetNumbering(IEnumerable<Renroza.ViewModels.HandpanNoteViewModel> notes, Renroza.Core.HandpanNumberingConvention convention)
        {
            GetSolver(convention).InternalSetNumbering(notes);
        }

        public static HandpanNumberingSolver GetSolver(Renroza.Core.HandpanNumberingConvention convention)
        {
            // A fresh solver is made on each call; any convention not listed here falls to the
            // top-then-bottom scheme.
            return convention switch
            {
                Renroza.Core.HandpanNumberingConvention.BForBottom => new HandpanNumbering_BForBottomNotes(),
                Renroza.Core.HandpanNumberingConvention.LowestToHighest => new HandpanNumbering_LowestToHighest(),
                Renroza.Core.HandpanNumberingConvention.LowestToHighest_DForDing => new HandpanNumbering_LowestToHighest_DForDing(),
                _ => new HandpanNumbering_TopThenBottom()
            };
        }
    }

    public class HandpanNumberingSolver : IComparer<Renroza.ViewModels.HandpanNoteViewModel>
                                        , IComparer<Renroza.ViewModels.NoteSampleViewModel>
    {
        /// <summary>
        /// Filled by InternalSetNumbering and read by every SetNumberingCore override, so a solver
        /// instance holds the notes of its latest call.
        /// </summary>
        protected List<Renroza.ViewModels.HandpanNoteViewModel> _unorderedNotes;

        public void InternalSetNumbering(IEnumerable<Renroza.ViewModels.HandpanNoteViewModel> notes)
        {
            // Percussive sounds are dropped here, so none of the solvers labels them; ToList fixes
            // the set of notes before numbering starts.
            _unorderedNotes = notes.Where(n => n.IsPercussiveSound() == false).ToList();
            SetNumberingCore();
        }

        /// <summary>
        /// Empty in the base class, so a plain HandpanNumberingSolver labels nothing.
        /// </summary>
        protected virtual void SetNumberingCore()
        {
        }

        /// <summary>
        /// Orders ding domes by HandpanPart and labels them "D", "D2", "D3" and so on, leaving
        /// other notes untouched.
        /// </summary>
        protected void SetDForDing()
        {
            var allDs = _unorderedNotes.Where(x => x.IsDingDome())
                                       .OrderBy(d => d.HandpanPart);

            int index = 1;

            foreach (var D in allDs)
            {
                D.Notation = index == 1 ? "D" : "D" + index;
                ++index;
            }
        }

        /// <summary>
        /// True when any kept note has no sample.
        /// </summary>
        protected bool HasNullSamples()
        {
            foreach (var note in _unorderedNotes)
            {
                if(note.NoteSample == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null notes sort after all others; notes with equal sample values are ordered by
        /// ComparePosition.
        /// </summary>
        public virtual int Compare(Renroza.ViewModels.HandpanNoteViewModel? x, Renroza.ViewModels.HandpanNoteViewModel? y)
        {
            if(x == null && y == null)
            {
                return 0;
            }
            if(x == null)
            {
                return 1;
            }
            if(y == null)
            {
                return -1;
            }

            var xc = Compare(x.NoteSample, y.NoteSample);

            if (xc != 0)
            {
                return xc;
            }

            return ComparePosition(x, y);
        }

        /// <summary>
        /// Subtracts the numeric sample values, so lower values sort first; for example, 57 against
        /// 62 gives -5. A missing sample sorts after any present one.
        /// </summary>
        public int Compare(Renroza.ViewModels.NoteSampleViewModel? x, Renroza.ViewModels.NoteSampleViewModel? y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if(x == null)
            {
                return 1;
            }
            if(y == null)
            {
                return -1;
            }

            return x.GetNumericValue() - y.GetNumericValue();
        }

        /// <summary>
        /// Ding dome types come before all others and tie among themselves; the remaining types
        /// follow the order of their enum values.
        /// </summary>
        public int Compare(Renroza.Core.EHandpanNoteType x, Renroza.Core.EHandpanNoteType y)
        {
            bool xIsDingDome = x.IsDingDome();
            bool yIsDingDome = y.IsDingDome();

            if(xIsDingDome && yIsDingDome)
            {
                return 0;
            }
            if(xIsDingDome)
            {
                return -1;
            }
            if(yIsDingDome)
            {
                return 1;
            }

            return (int)x - (int)y;
        }

        /// <summary>
        /// Y values less than 1.0 apart count as the same row. Otherwise the larger Y comes first,
        /// and within a row the larger X comes first; Y 10.4 against 10.0, for example, falls
        /// through to X.
        /// </summary>
        public static int ComparePosition(Renroza.ViewModels.HandpanNoteViewModel x, Renroza.ViewModels.HandpanNoteViewModel y)
        {
            if (x.Y - y.Y >= 1.0)
            {
                return -1;
            }
            if (x.Y - y.Y <= -1.0)
            {
                return 1;
            }

            if (x.X > y.X)
            {
                return -1;
            }
            if (x.X < y.X)
            {
                return 1;
            }

            return 0;
        }
    }

    public class HandpanNumbering_TopThenBottom : HandpanNumberingSolver
    {
        protected override void SetNumberingCore()
        {
            InternalSetNumbering(false);
        }

        /// <summary>
        /// Labels ding domes by HandpanPart as D, D2 and so on, numbers CircleNote and MutantNote
        /// notes from 1, then gives BottomNote notes B labels or continues the numbers. One ding,
        /// seven circle, two mutant and two bottom notes give D, 1 to 9, then B1 and B2 or 10 and
        /// 11.
        /// </summary>
        protected void InternalSetNumbering(bool bForBottom)
        {
            var handpanNotes = new List<Renroza.ViewModels.HandpanNoteViewModel>();
            var tonefields = new List<Renroza.ViewModels.HandpanNoteViewModel>();
            var bottomNotes = new List<Renroza.ViewModels.HandpanNoteViewModel>();
            var dsAndBasses = new List<Renroza.ViewModels.HandpanNoteViewModel>();

            bool bHasMissingNoteSamples = false;

            int nSetIndex = 1;
            int nAccIndex = 1;

            // Notes of any type not named in this switch receive no new label.
            foreach (var note in _unorderedNotes)
            {
                switch (note.NoteType)
                {
                    case Renroza.Core.EHandpanNoteType.DingDome:
                        handpanNotes.Add(note);
                        break;

                    case Renroza.Core.EHandpanNoteType.CircleNote:
                        tonefields.Add(note);
                        // Only CircleNote notes are checked for a missing sample; this flag
                        // chooses between the two numbering paths below.
                        bHasMissingNoteSamples |= note.NoteSample == null;
                        break;

                    case Renroza.Core.EHandpanNoteType.MutantNote:
                        bottomNotes.Add(note);
                        break;

                    case Renroza.Core.EHandpanNoteType.BottomNote:
                        dsAndBasses.Add(note);
                        break;
                }
            }

            handpanNotes = handpanNotes.OrderBy(d => d.HandpanPart).ToList();
            foreach (var d in handpanNotes)
            {
                d.Notation = nSetIndex == 1 ? "D" : "D" + nSetIndex;
                ++nSetIndex;
            }

            if (bHasMissingNoteSamples)
            {
                // order top and bottom separately, then number them one after the other
                tonefields = tonefields.OrderBy(d => d.HandpanPart).ToList();
                // Mutant notes still use the sample comparer here even though the circle notes do
                // not.
                bottomNotes = bottomNotes.OrderBy(x => x, this).ToList();

                foreach (var tf in tonefields)
                {
                    tf.Notation = nAccIndex.ToString();
                    ++nAccIndex;
                }
                foreach (var bn in bottomNotes)
                {
                    bn.Notation = nAccIndex.ToString();
                    ++nAccIndex;
                }
            }
            else
            {
                // order by sample and numbers, include bottom notes in the ordering by sample
                foreach (var tdb in tonefields.Concat(bottomNotes).OrderBy(n => n, this))
                {
                    tdb.Notation = nAccIndex.ToString();
                    ++nAccIndex;
                }
            }

            // Bottom notes always use the sample comparer, whichever path ran above; OrderBy is
            // stable, so ties keep their input order.
            dsAndBasses = dsAndBasses.OrderBy(x => x, this).ToList();

            if (bForBottom)
            {
                int nBottomIndex = 1;

                foreach (var db in dsAndBasses)
                {
                    // B numbering restarts at 1, independent of the top numbers.
                    db.Notation = $"B{nBottomIndex}";
                    ++nBottomIndex;
                }
            }
            else
            {
                foreach (var db in dsAndBasses)
                {
                    // Continues where the top notes stopped, so bottom notes get the highest
                    // numbers.
                    db.Notation = nAccIndex.ToString();
                    ++nAccIndex;
                }
            }
        }
    }

    /// <summary>
    /// Same scheme as the parent, except that bottom notes get B1, B2 and so on.
    /// </summary>
    public class HandpanNumbering_BForBottomNotes : HandpanNumbering_TopThenBottom
    {
        protected override void SetNumberingCore()
        {
            InternalSetNumbering(true);
        }
    }

    /// <summary>
    /// Numbers every kept note, dings included, from 1 in the order of this class's Compare
    /// override.
    /// </summary>
    public class HandpanNumbering_LowestToHighest : HandpanNumberingSolver
    {
        protected override void SetNumberingCore()
        {
            var orderedNotes = _unorderedNotes.OrderBy(x => x, this);

            int index = 1;

            foreach (var note in orderedNotes)
            {
                note.Notation = index.ToString();
                ++index;
            }
        }

        /// <summary>
        /// Extends the base order: after sample value it puts ding domes first, then lower enum
        /// types, then lower HandpanPart, and only then position.
        /// </summary>
        public override int Compare(Renroza.ViewModels.HandpanNoteViewModel x, Renroza.ViewModels.HandpanNoteViewModel y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }

            var xc = Compare(x.NoteSample, y.NoteSample);

            if (xc != 0)
            {
                return xc;
            }

            xc = Compare(x.NoteType, y.NoteType);

            if (xc != 0)
            {
                return xc;
            }

            // HandpanPart is skipped when x is a bottom note; only x is tested, because the two
            // types already compare equal at this point.
            if (x.IsBottomNote() == false)
            {
                xc = (int)x.HandpanPart - (int)y.HandpanPart;

                if (xc != 0)
                {
                    return xc;
                }
            }

            return Renroza.HandpanNumberingSolver.ComparePosition(x, y);
        }
    }

    /// <summary>
    /// Gives dings their D labels, then numbers the other notes using the base comparer rather than
    /// the LowestToHighest override.
    /// </summary>
    public class HandpanNumbering_LowestToHighest_DForDing : HandpanNumberingSolver
    {
        protected override void SetNumberingCore()
        {
            SetDForDing();

            var orderedNotes = _unorderedNotes.OrderBy(x => x, this);

            int index = 1;

            foreach (var note in orderedNotes)
            {
                // Notes for which IsNoteTonefield is false keep whatever label they already have,
                // including any D label from SetDForDing, and use up no number.
                if(note.IsNoteTonefield() == false)
                {
                    continue;
                }

                note.Notation = index.ToString();
                ++index;
            }
        }
    }
}
