/*
 * Builds a normalized handpan layout from a list of notes, a flag for whether the first note is
 * centered, and a mutant layout id. Circle, mutant and ding notes get fixed sizes and positions
 * from hard-coded tables, while each note keeps its pitch fields. GetNormalizedNotes first counts
 * circle notes and ding domes. It then asks the table methods for dings, circle notes, mutant
 * notes and percussive sounds sized to those counts, and matches each input note to a generated
 * one by HandpanPart. Circle notes are numbered by list position from 1 and mutant notes from 16.
 * Tables cover only certain counts and ids, and any other input yields an empty list.
 */
namespace Renroza.Core.Handpans;

public static class HandpanNotesGenerator
{
    /// <summary>
    /// Extension overload that reads the handpan's notes, centering flag and mutant layout id and
    /// forwards them unchanged.
    /// </summary>
    public static List<HandpanNote> GetNormalizedNotes(this Handpan handpan) =>
        GetNormalizedNotes(handpan.Notes, handpan.IsFirstNoteCentered, handpan.MutantNotesLayoutId);

#region normalize
    /// <summary>
    /// Returns a new list in this order: ding tonefields, then matched notes sorted by HandpanPart,
    /// then percussive sounds. The input is enumerated twice, once to count and once to match.
    /// Input notes themselves are never added: the result holds generated notes or copies of bottom
    /// notes.
    /// </summary>
    public static List<HandpanNote> GetNormalizedNotes(IEnumerable<HandpanNote> notes
        , bool isFirstNoteCentered
        , int mutantLayoutId)
    {
        // Only circle notes and ding domes are counted. Mutant notes need no count because their
        // table is chosen by mutantLayoutId alone, and percussive entries are regenerated rather
        // than matched.
        int circleNotesCount = 0;
        int dings = 0;
        foreach (var note in notes)
        {
            // The second loop uses the same mapping, so the counts taken here agree with the
            // branches taken when matching.
            var t = NotationStatics.ToNoteType(note.HandpanPart);
            switch (t)
            {
                case EHandpanNoteType.CircleNote:
                    circleNotesCount++; break;
                case EHandpanNoteType.DingDome:
                    dings++; break;
            }
        }
        // All four generators must run before the matching loop, since every match looks up a
        // generated note by part. The ding count also selects the mutant table and the percussive
        // variant, so zero dings gives different mutant and percussive coordinates.
        List<HandpanNote> dingTonefields = GetDings(dings, mutantLayoutId);
        List<HandpanNote> circleNotes = GetCircleNotes(circleNotesCount, isFirstNoteCentered);
        List<HandpanNote> mutantNotes = GetMutantNotes(mutantLayoutId, dings);
        List<HandpanNote> percussiveSounds = GetPercussiveSounds(circleNotesCount, isFirstNoteCentered, dings, mutantLayoutId);

        var newNotes = new List<HandpanNote>();

        foreach (HandpanNote oldNote in notes)
        {
            var oldNoteType = NotationStatics.ToNoteType(oldNote.HandpanPart);
            HandpanNote note;
            switch (oldNoteType)
            {
                case EHandpanNoteType.CircleNote:
                    // First throws InvalidOperationException when no generated note has the same
                    // part. That happens for any circle note when the count is outside 7 to 10. If
                    // two inputs share a part, the same generated instance is returned twice, and
                    // the later input's pitch fields overwrite the earlier ones.
                    note = circleNotes.First(n => n.HandpanPart == oldNote.HandpanPart);
                    break;
                case EHandpanNoteType.MutantNote:
                    // Mutant notes are matched against the table for mutantLayoutId. Any input
                    // mutant part that this layout does not produce makes First throw, including
                    // every mutant part when the id has no entry.
                    note = mutantNotes.First(n => n.HandpanPart == oldNote.HandpanPart);
                    break;
                case EHandpanNoteType.BottomNote:
                    // Bottom notes keep their own part and position. The geometry helper runs on
                    // the original before the copy constructor is called.
                    HandpanGeometry.BottomNote_SizeAccordingToMusicNote(oldNote);
                    note = new HandpanNote(oldNote);
                    break;
                case EHandpanNoteType.DingDome:
                    // GetDings produces entries only when exactly one ding dome was counted. In
                    // that case, the DingDome entry created by AddDing is found here.
                    note = dingTonefields.First(n => n.HandpanPart == oldNote.HandpanPart);
                    break;
                default:
                    // Any other note type is dropped, including percussive parts in the input;
                    // freshly generated percussive sounds are appended at the end instead.
                    continue;
            }

            // Only these four fields come from the input. Size, position and rotation stay as the
            // tables set them, which is what normalizes the layout.
            note.NoteName = oldNote.NoteName;
            note.Octave = oldNote.Octave;
            note.IsDingPitch = oldNote.IsDingPitch;
            note.CustomNotation = oldNote.CustomNotation;
            newNotes.Add(note);
        }
        // Sorting by enum value puts circle notes (parts 1 upward) before mutant notes (16
        // upward), and the ding dome and bottom notes fall wherever their part values sort.
        newNotes =
            newNotes.OrderBy(n => n.HandpanPart).ToList();
        // The tonefield is never matched against input notes, so it is added here. Insert(0)
        // places it ahead of all sorted notes; several qualifying entries would end up in reverse
        // order.
        foreach (var dingTonefield in dingTonefields)
            if (dingTonefield.IsDingTonefield())
                newNotes.Insert(0, dingTonefield);

        // Appended after sorting, so percussive sounds stay last and keep the order their table
        // produced.
        foreach (var ps in percussiveSounds)
            newNotes.Add(ps);

        return newNotes;
    }
#endregion

    /// <summary>
    /// The three setters differ only in the first part number: bottom from 31, mutant from 16,
    /// circle from 1.
    /// </summary>
    private static void SetHandpanPart_Bottom(this List<HandpanNote> notes)
    {
        const int first = 31;
        InternalSetHandpanPart(notes, first);
    }

    private static void SetHandpanPart_Mutant(this List<HandpanNote> notes)
    {
        const int first = 16;
        InternalSetHandpanPart(notes, first);
    }

    private static void SetHandpanPart_Circle(this List<HandpanNote> notes)
    {
        const int first = 1;
        InternalSetHandpanPart(notes, first);
    }

    /// <summary>
    /// Numbers parts by position, so element i gets first + i. Five mutant notes become parts 16 to
    /// 20, and a seven-note circle list becomes 1 to 7. The sum passes through a byte cast before
    /// becoming an EHandpanPart.
    /// </summary>
    private static void InternalSetHandpanPart(this List<HandpanNote> notes, int first)
    {
        for (var i = 0; i < notes.Count; i++)
            notes[i].HandpanPart = (EHandpanPart)((byte)(first + i));
    }
    #region dings
    /// <summary>
    /// there is always the main ding tonefield. Mutant ding notes are added on a case by case based basis
    /// So you get 1 ding tonefield, and if there are mutant ding notes also that many dome dings
    /// </summary>
    public static List<HandpanNote> GetDings(int dingsCount, int mutantLayoutId)
    {
        // Output exists only when dingsCount is 1, and then it is two entries: the tonefield, then
        // the dome. Zero dings, or two or more, return an empty list.
        var res = new List<HandpanNote>();
        if (dingsCount == 1)
        {
            // Layout ids 0, 4, 5 and 6 each have their own tonefield size and vertical position.
            // Id 0 gets 76 wide at y 137, shrinking to 60 wide at y 172 for id 6. Ids 1 to 3 and
            // all others fall to the 70 by 70 default.
            if (mutantLayoutId == 0)
            {
                AddDing(res, 76, 76, 137, 0); //Pm55m
            }
            else if (mutantLayoutId == 4)
            {
                AddDing(res, 66, 66, 153, 0);
            }
            else if (mutantLayoutId == 5)
            {
                AddDing(res, 64, 64, 159, 0);
            }
            else if (mutantLayoutId == 6)
            {
                AddDing(res, 60, 60, 172, 0);
            }
            else
            {
                AddDing(res, 70, 70, 151, 0);
            }
        }
        return res;
    }


    private static void AddDing(List<HandpanNote> list
    , double width, double height, double y, double rotation = 0)
    {
        // Centers the tonefield horizontally on 175, the same center line the circle tables use.
        // Width 76 gives x = 137, and width 60 gives x = 145.
        double x = 175 - width / 2;
        var dingTonefield =
        new HandpanNote((EHandpanPart)54, width, height, x, y, 0);
        var ding = new HandpanNote
        {
            HandpanPart = EHandpanPart.DingDome
        };
        UpdateDingDomeGeometry(ding, dingTonefield);
        // The tonefield goes in before the dome. GetNormalizedNotes matches the dome by part and
        // inserts the tonefield separately.
        list.Add(dingTonefield);
        list.Add(ding);
    }

    private static void UpdateDingDomeGeometry(HandpanNote ding, HandpanNote dingTonefield)
    {
        // The dome uses the same ratio in both axes and is centered inside the tonefield. For a
        // 76-wide tonefield at x 137, the ratio is 0.54, the dome is 41.04 wide, and its X is 137
        // + 38 - 20.52 = 154.48.
        var ratio = GetDingDomeRatio(dingTonefield.Width);
        ding.Width = dingTonefield.Width * ratio;
        ding.Height = dingTonefield.Height * ratio;
        ding.X = dingTonefield.X + dingTonefield.Width / 2 - ding.Width / 2;
        ding.Y = dingTonefield.Y + dingTonefield.Height / 2 - ding.Height / 2;
        // The rotation is copied so the dome keeps the same orientation as its tonefield.
        ding.Rotation = dingTonefield.Rotation;
    }

    private static double GetDingDomeRatio(double dingTonefieldSize)
    {
        // Linear in the clamped size. At 70 or more it gives 0.54, at 60 or less 0.54 + 0.11 =
        // 0.65, and at 64 it gives 0.606, so smaller tonefields get a relatively larger dome.
        var c = Math.Clamp(dingTonefieldSize, 60, 70);
        var res = 0.54 + (c - 70) * -0.011;
        return res;
    }
    #endregion dings
    #region circle notes
    public static List<HandpanNote> GetCircleNotes(int circleNotesCount
    , bool firstNoteCentered)
    {
        // Only counts 7 to 10 have tables. Any other count gives an empty list, and the part
        // numbering below then changes nothing.
        var res = firstNoteCentered ?
        GetCircleNotes_Centered(circleNotesCount) :
        GetCircleNotes_Symmetric(circleNotesCount);

        // Parts are assigned after the table is built, in list order. An entry's position in a
        // table therefore decides its part number, and so which input note receives that geometry.
        SetHandpanPart_Circle(res);
        return res;
    }

    public static List<HandpanNote> GetCircleNotes_Centered(int circleNotesCount)
    {
        // In centered layouts, the first entry (marked extra) sits on the center line, since 153 +
        // 44 / 2 = 175, and becomes part 1. The entries after it come in equal-sized pairs on
        // either side: 83.1 + 21 and 224.9 + 21 are both 70.9 from 175.
        var res = new List<HandpanNote>();

        switch (circleNotesCount)
        {
            case 7:
                res.Add(new (44, 44, 153, 240, 0)); //extra
                res.Add(new (42, 42, 83.1, 204.5, 0));
                res.Add(new (42, 42, 224.9, 204.5, 0));
                res.Add(new (40, 40, 70.6, 130.2, 0));
                res.Add(new (40, 40, 239.4, 130.2, 0));
                res.Add(new (38, 38, 119, 75, 0));
                res.Add(new (38, 38, 193, 75, 0));

                break;
            case 8:
                res.Add(new (42, 42, 154, 241, 0)); //extra
                res.Add(new (42, 42, 89.3, 212.2, 0));
                res.Add(new (42, 42, 218.7, 212.2, 0));
                res.Add(new (40, 40, 67.2, 148.9, 0));
                res.Add(new (40, 40, 242.8, 148.9, 0));
                res.Add(new (37, 37, 96.599999999999994, 90, 0));
                res.Add(new (37, 37, 216.4, 90, 0));
                // This last entry is centered again (157 + 18 = 175). The extra note, three pairs
                // and this note make eight, and the ten-note case ends the same way.
                res.Add(new (36, 36, 157, 67, 0));

                break;
            case 9:
                res.Add(new (42, 42, 154, 241, 0)); //extra
                res.Add(new (40, 40, 94.4, 218.8, 0));
                res.Add(new (40, 40, 215.6, 218.8, 0));
                res.Add(new (38, 38, 67.400000000000006, 164.1, 0));
                res.Add(new (38, 38, 244.6, 164.1, 0));
                res.Add(new (36, 36, 82.3, 106.8, 0));
                res.Add(new (36, 36, 231.7, 106.8, 0));
                res.Add(new (34, 34, 128.80000000000001, 71.8, 0));
                res.Add(new (34, 34, 187.2, 71.8, 0));

                break;
            case 10:
                res.Add(new (40, 40, 155, 243, 0)); //extra
                res.Add(new (40, 40, 99, 222.8, 0));
                res.Add(new (40, 40, 211, 222.8, 0));
                res.Add(new (38, 38, 69.2, 175.8, 0));
                res.Add(new (38, 38, 242.8, 175.8, 0));
                res.Add(new (36, 36, 74, 122.2, 0));
                res.Add(new (36, 36, 240, 122.2, 0));
                res.Add(new (34, 34, 107.6, 82.2, 0));
                res.Add(new (34, 34, 208.4, 82.2, 0));
                res.Add(new (34, 34, 158, 67, 0));
                break;
        }
        return res;
    }

    public static List<HandpanNote> GetCircleNotes_Symmetric(int circleNotesCount)
    {
        // Symmetric layouts have no centered note at the front. Entries come in left and right
        // pairs, largest first, and the seven- and nine-note counts end with one centered entry
        // (156 + 19 = 175). Which side is listed first varies between cases, and that decides
        // which side gets the lower part number.
        var res = new List<HandpanNote>();

        switch (circleNotesCount)
        {
            case 7:
                res.Add(new (44, 44, 193.2, 229, 0));
                res.Add(new (44, 44, 112.8, 229, 0));
                res.Add(new (41, 41, 241.1, 167, 0));
                res.Add(new (41, 41, 67.9, 167, 0));
                res.Add(new (38, 38, 222.3, 96.6, 0));
                res.Add(new (38, 38, 89.7, 96.6, 0));
                res.Add(new (38, 38, 156, 67, 0));

                break;
            case 8:
                res.Add(new (42, 42, 189.7, 233.3, 0));
                res.Add(new (42, 42, 118.3, 233.3, 0));
                res.Add(new (40, 40, 238.5, 182.9, 0));
                res.Add(new (40, 40, 71.5, 182.9, 0));
                res.Add(new (38, 38, 235.6, 116.2, 0));
                res.Add(new (38, 38, 76.400000000000005, 116.2, 0));
                res.Add(new (37, 37, 188.9, 72.8, 0));
                res.Add(new (36, 36, 125.1, 72.8, 0));
                break;
            case 9:
                res.Add(new (42, 42, 186.4, 234.8, 0));
                res.Add(new (42, 42, 121.6, 234.8, 0));
                res.Add(new (40, 40, 234.4, 192.9, 0));
                res.Add(new (40, 40, 75.599999999999994, 192.9, 0));
                res.Add(new (38, 38, 241.9, 132.8, 0));
                res.Add(new (38, 38, 70.099999999999994, 132.8, 0));
                res.Add(new (36, 36, 210.4, 84.6, 0));
                res.Add(new (36, 36, 103.6, 84.6, 0));
                res.Add(new (34, 34, 158, 67, 0));
                break;
            case 10:
                res.Add(new (39, 39, 185.8, 238.1, 0));
                res.Add(new (39, 39, 125.2, 238.1, 0));
                res.Add(new (37, 37, 79.900000000000006, 201.9, 0));
                res.Add(new (37, 37, 233.1, 201.9, 0));
                res.Add(new (35, 35, 247, 148.5, 0));
                res.Add(new (35, 35, 68, 148.5, 0));
                res.Add(new (33, 33, 227.5, 99.1, 0));
                res.Add(new (33, 33, 89.5, 99.1, 0));
                res.Add(new (31, 31, 185, 71.099999999999994, 0));
                res.Add(new (31, 31, 134, 71.099999999999994, 0));
                break;
        }

        return res;
    }

    #endregion circle notes
    #region mutant
    public static List<HandpanNote> GetMutantNotes(int mutantNotesLayoutId, int dingsCount)
    {

        // With no ding, only layouts 4 and 5 place mutant notes. With a ding, layouts 1 to 6 each
        // give as many notes as the layout id. Ids without an entry give an empty list either way.
        var res = dingsCount == 0 ? 
            GetMutantNotes_NoDing(mutantNotesLayoutId) : 
            GetMutantNotes_WithDing(mutantNotesLayoutId);

        // Mutant parts start at 16, so the third note of layout 3 becomes part 18.
        SetHandpanPart_Mutant(res);
        return res;
    }

    private static List<HandpanNote> GetMutantNotes_NoDing(int mutantNotesLayoutId)
    {
        switch (mutantNotesLayoutId)
        {
            case 4:
                return new()
                {
            new (36, 36, 157, 188, 0),
            new (36, 36, 157, 118, 0),
            new (36, 36, 192, 153, 0),
            new (36, 36, 122, 153, 0),
                };

            // The offsets are constant expressions, so each of the first four positions is the
            // written literal minus 4 in both coordinates.
            case 5:
                return new()
                {
            new (34, 34, 137-4, 188-4, 0),
            new (34, 34, 187-4, 188-4, 0),
            new (32, 32, 128-4, 147-4, 0),
            new (32, 32, 198-4, 147-4, 0),
            new (32, 32, 159, 116, 0),
                }
                ;
            default:
                return new();
        }
    }

    private static List<HandpanNote> GetMutantNotes_WithDing(int mutantNotesLayoutId)
    {
        var res = new List<HandpanNote>(); 
        // Paired entries share their first two values and carry opposite-signed last values, such
        // as 23 and -23 or 52 and -52. The case number equals the number of notes added.
        switch (mutantNotesLayoutId)
        {
            case 1:
                res.Add(new (30, 25, 160, 115, 0));
                break;

            case 2:
                res.Add(new (29, 24, 185, 120.7, 23));
                res.Add(new (29, 24, 136, 120.7, -23));
                break;

            case 3:
                res.Add(new (29, 25, 202, 133.3, 40));
                res.Add(new (29, 25, 119, 133.3, -40));
                res.Add(new (29, 25, 160.5, 113, 0));
                break;

            case 4:
                res.Add(new (28, 24, 206.09999999999999, 144.10000000000002, 52));
                res.Add(new (28, 24, 115.9, 144.10000000000002, -52));
                res.Add(new (27, 23, 180, 118, 20));
                res.Add(new (27, 23, 143, 118, -20));
                break;

            case 5:
                res.Add(new (28, 24, 210.09999999999999, 161.99999999999997, 70));
                res.Add(new (28, 24, 111.89999999999999, 161.99999999999997, -70));
                res.Add(new (27, 23, 193, 132, 40));
                res.Add(new (27, 23, 130, 132, -40));
                res.Add(new (25, 25, 162.5, 114, 0));
                break;

            case 6:
                res.Add(new (28, 24, 210.09999999999999, 161.99999999999997, 70));
                res.Add(new (28, 24, 111.89999999999999, 161.99999999999997, -70));
                res.Add(new (27, 23, 194, 130, 403));
                res.Add(new (27, 23, 129, 130, -43));
                res.Add(new (25, 25, 162.5, 110, 0));
                res.Add(new (26, 23, 162, 142, 0));
                break;
        }
        return res;
    }
    #endregion mutant

    #region percussiveSounds
    public static List<HandpanNote> GetPercussiveSounds(int circleNotesCount
    , bool firstNoteCentered
    , int dingsCount, int mutantLayoutId)
    {
        // Picks the table by the centering flag. The mutant layout id is passed on as the third
        // argument, which the helpers receive under the name mutantNotesCount.
        if (!firstNoteCentered)
        {
            return GetPercussiveSounds_Symmetric(circleNotesCount, dingsCount, mutantLayoutId);
        }
        return GetPercussiveSounds_Centered(circleNotesCount, dingsCount, mutantLayoutId);
    }

    private static List<HandpanNote> GetPercussiveSounds_Centered(int circleNotesCount, int dingsCount, int mutantNotesCount)
    {
        var res = new List<HandpanNote>();
        // Counts 7 to 10 only. Each case adds parts 60 and 59 first, then 58 and 57, whose
        // position depends on dings and layout. Entries carry their own parts, so no renumbering
        // step follows.
        switch (circleNotesCount)
        {
            case 7:
                res.Add(new ((EHandpanPart)60, 41, 26, 62, 176, 80));
                res.Add(new ((EHandpanPart)59, 41, 26, 247, 176, 280));
                // Layouts 6 and 5 each move parts 58 and 57 lower (y 225 and 221). Every other id,
                // including 0, uses the y 174 placement. The break inside each if skips the
                // default pair.
                if (mutantNotesCount == 6)
                {
                    res.Add(new ((EHandpanPart)58, 26, 26, 129, 225, 0));
                    res.Add(new ((EHandpanPart)57, 26, 26, 195, 225, 0));
                    break;
                }
                if (mutantNotesCount == 5)
                {
                    res.Add(new ((EHandpanPart)58, 26, 26, 131, 221, 0));
                    res.Add(new ((EHandpanPart)57, 26, 26, 193, 221, 0));
                    break;
                }
                res.Add(new ((EHandpanPart)58, 26, 26, 105, 174, 0));
                res.Add(new ((EHandpanPart)57, 26, 26, 219, 174, 0));
                break;

            case 8:
                res.Add(new ((EHandpanPart)60, 41, 26, 64, 192, 70));
                res.Add(new ((EHandpanPart)59, 41, 26, 245, 192, 290));
                // Layouts 5 and above share one 23-wide placement here; lower ids use the 26-wide
                // default.
                if (mutantNotesCount >= 5)
                {
                    res.Add(new ((EHandpanPart)58, 23, 23, 117, 190, 0));
                    res.Add(new ((EHandpanPart)57, 23, 23, 210, 190, 0));
                    break;
                }
                res.Add(new ((EHandpanPart)58, 26, 26, 107, 181, 0));
                res.Add(new ((EHandpanPart)57, 26, 26, 217, 181, 0));
                 
                break;

            case 9:
                res.Add(new ((EHandpanPart)60, 38, 22, 67, 205, 62));
                res.Add(new ((EHandpanPart)59, 38, 22, 244, 205, 298));
                // With no ding, layout 5 gets its own placement and every other id uses y 195.
                // With a ding, layouts 5 and above use y 192 and the rest use y 188.
                if (dingsCount == 0)
                {
                    if (mutantNotesCount == 5)
                    {
                        res.Add(new ((EHandpanPart)58, 22, 22, 110, 174, 0));
                        res.Add(new ((EHandpanPart)57, 22, 22, 218, 174, 0));
                    }
                    else
                    {
                        res.Add(new ((EHandpanPart)58, 25, 25, 123, 195, 0));
                        res.Add(new ((EHandpanPart)57, 25, 25, 202, 195, 0));
                    }
                    break;
                }
                if (mutantNotesCount >= 5)
                {
                    //Pc30
                    res.Add(new ((EHandpanPart)58, 24, 24, 111, 192, 0));
                    res.Add(new ((EHandpanPart)57, 24, 24, 215, 192, 0));
                }
                else
                { 
                    res.Add(new ((EHandpanPart)58, 24, 24, 110, 188, 0)); //Dingset PC15
                    res.Add(new ((EHandpanPart)57, 24, 24, 216, 188, 0)); //Dingset PC15
                }

                break;

            case 10:
                res.Add(new ((EHandpanPart)60, 35, 21, 74, 216, 57));
                res.Add(new ((EHandpanPart)59, 35, 21, 242, 216, 303));
                // Ten centered circle notes use one placement regardless of dings or layout.
                res.Add(new ((EHandpanPart)58, 23, 23, 114, 194, 0));
                res.Add(new ((EHandpanPart)57, 23, 23, 213, 194, 0));
                break;
        }
        return res;
    }
    private static List<HandpanNote> GetPercussiveSounds_Symmetric(int circleNotesCount, int dingsCount, int mutantNotesCount)
    {
        var res = new List<HandpanNote>();

        // Seven and eight symmetric circle notes ignore dings and layout id entirely.
        switch (circleNotesCount)
        {
            case 7:
                res.Add(new ((EHandpanPart)60, 41, 26, 79, 212, 54));
                res.Add(new ((EHandpanPart)59, 41, 26, 230, 212, 306));
                res.Add(new ((EHandpanPart)58, 26, 26, 114, 194, 0));
                res.Add(new ((EHandpanPart)57, 26, 26, 210, 194, 0));
                break;

            case 8:
                res.Add(new ((EHandpanPart)60, 39, 25, 60, 155, 94));
                res.Add(new ((EHandpanPart)59, 39, 25, 251, 155, 266));
                res.Add(new ((EHandpanPart)58, 26, 26, 115, 202, 0));
                res.Add(new ((EHandpanPart)57, 26, 26, 209, 202, 0));
                break;

            case 9:
                res.Add(new ((EHandpanPart)60, 37, 22, 59, 171, 83));
                res.Add(new ((EHandpanPart)59, 37, 22, 254, 171, 277));
                // Checks run in order: zero dings wins over any layout id. After that comes layout
                // 6, then any other id of 4 or more, then the remaining ids.
                if (dingsCount == 0)
                {
                    res.Add(new ((EHandpanPart)58, 25, 25, 124, 197, 0));
                    res.Add(new ((EHandpanPart)57, 25, 25, 201, 197, 0));
                }
                else if (mutantNotesCount == 6)
                {
                    //PC50
                    res.Add(new ((EHandpanPart)58, 24, 24, 119, 207, 0));
                    res.Add(new ((EHandpanPart)57, 24, 24, 207, 207, 0));
                }
                else if (mutantNotesCount >= 4)
                {
                    res.Add(new ((EHandpanPart)58, 24, 24, 120, 205, 0));
                    res.Add(new ((EHandpanPart)57, 24, 24, 206, 205, 0));
                }
                else
                {
                    res.Add(new ((EHandpanPart)58, 25, 25, 107, 170, 0));
                    res.Add(new ((EHandpanPart)57, 25, 25, 218, 170, 0));
                }
                break;

            case 10:
                // Both branches place parts 60 and 59 identically. Only 58 and 57 differ, moving
                // to y 209 for layouts 5 and above.
                if (mutantNotesCount >= 5)
                {
                    //pc 38
                    res.Add(new ((EHandpanPart)60, 36, 22, 61, 185, 78));
                    res.Add(new ((EHandpanPart)59, 36, 22, 253, 185, 282));
                    res.Add(new ((EHandpanPart)58, 24, 24, 122, 209, 0));
                    res.Add(new ((EHandpanPart)57, 24, 24, 204, 209, 0));
                }
                else
                {
                    res.Add(new ((EHandpanPart)60, 36, 22, 61, 185, 78));
                    res.Add(new ((EHandpanPart)59, 36, 22, 253, 185, 282));
                    res.Add(new ((EHandpanPart)58, 24, 24, 109, 179, 0));
                    res.Add(new ((EHandpanPart)57, 24, 24, 217, 179, 0));
                }
                break;
        }
        return res;
    }
    #endregion percussiveSounds

    #region bottomNotes
    public static List<HandpanNote> GetBottomNotes_Legacy(int bottomLayoutIndex)
    {
        // Keyed by a layout index from 1 to 21; other values give an empty list.
        // GetNormalizedNotes does not use this table, because it copies bottom notes from the
        // input.
        var res = new List<HandpanNote>();
        switch (bottomLayoutIndex)
        {
            // Most layouts start with 46-wide notes at y 214, at x 284 and x 20. Cases 2, 6 and 20
            // have only the first of these, and case 21 only the second.
            case 1:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                break;
            case 2:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                break;
            case 3:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                break;
            case 4:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (46, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                break;
            case 5:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                break;
            case 6:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                break;
            case 7:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                break;
            case 8:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;
            case 9:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;

            case 10:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;
            case 11:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;

            case 12:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;
            case 13:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 110, 0));
                res.Add(new (36, 36, 25.4, 110, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                break;
            case 14:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 109.09999999999999, 0));
                res.Add(new (36, 36, 25.4, 109.09999999999999, 0));
                res.Add(new (36, 36, 250.7, 53, 0));
                res.Add(new (36, 36, 63.3, 53, 0));
                break;
            case 15:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 109.09999999999999, 0));
                res.Add(new (36, 36, 25.4, 109.09999999999999, 0));
                res.Add(new (36, 36, 250.7, 53, 0));
                res.Add(new (36, 36, 63.3, 53, 0));
                res.Add(new (36, 36, 190.9, 21.200000000000003, 0));
                res.Add(new (36, 36, 123.1, 21.200000000000003, 0));
                break;
            case 16:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 250.7, 53, 0));
                res.Add(new (36, 36, 63.3, 53, 0));
                res.Add(new (36, 36, 190.9, 21.200000000000003, 0));
                res.Add(new (36, 36, 123.1, 21.200000000000000, 0));
                break;
            case 17:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 237.3, 42.300000000000004, 0));
                res.Add(new (36, 36, 76.7, 42.300000000000004, 0));
                res.Add(new (36, 36, 157, 18, 0));
                break;
            case 18:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 294.89999999999998, 132.7, 0));
                res.Add(new (36, 36, 19.100000000000001, 132.7, 0));
                res.Add(new (34, 34, 269.5, 75, 0));
                res.Add(new (34, 34, 46.5, 75, 0));
                res.Add(new (34, 34, 220.39999999999998, 33.800000000000004, 0));
                res.Add(new (34, 34, 95.600000000000009, 33.800000000000004, 0));
                res.Add(new (34, 34, 158, 19, 0));
                break;
            case 19:
                res.Add(new (46, 46, 284, 214, 0));
                res.Add(new (46, 46, 20, 214, 0));
                res.Add(new (36, 36, 288.60000000000002, 109.09999999999999, 0));
                res.Add(new (36, 36, 25.4, 109.09999999999999, 0));
                res.Add(new (36, 36, 63.3, 53, 0));
                res.Add(new (36, 36, 190.9, 21.200000000000003, 0));
                res.Add(new (36, 36, 123.1, 21.200000000000003, 0));
                break;
            case 20:
                res.Add(new (46, 46, 284, 214, 0));
                break;
            case 21:
                res.Add(new (46, 46, 20, 214, 0));
                break;
        }

        // Numbering starts at 31 and follows list order. Case 3 yields parts 31, 32 and 33, and
        // case 18, the largest, yields parts 31 to 39.
        SetHandpanPart_Bottom(res);
        return res;
    }
    #endregion bottomNotes
}
