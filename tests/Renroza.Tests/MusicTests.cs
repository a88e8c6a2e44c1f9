/*
 * Checks the music helpers: semitone steps with wrap-around, scale detection from a note set or a
 * handpan name, and note display names. It also checks handpan layout geometry, password rules and
 * e-mail validation at sign-up. All calls are static or on fresh objects, with no shared state.
 */
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Handpans;

namespace Renroza.Tests;

public class MusicTests
{
    [Fact]
    public void TuneUpAndDownMoveOneSemitone()
    {
        // Both directions wrap around the octave: B goes up to C, and C goes down to B.
        Assert.Equal(ENote.Csharp, ENote.C.TuneUp());
        Assert.Equal(ENote.C, ENote.B.TuneUp());
        Assert.Equal(ENote.D, ENote.Eflat.TuneDown());
        Assert.Equal(ENote.B, ENote.C.TuneDown());
        // For every note, TuneUp must agree with adding one semitone to its numeric value,
        // normalized into the octave.
        foreach (var note in Enum.GetValues<ENote>())
            Assert.Equal(note.GetNumericValue().AddInterval_Normalized(1), note.TuneUp().GetNumericValue());
    }

    [Fact]
    public void ScaleDetection()
    {
        // D Kurd: D A Bb C D E F G A -> F major, spelled with flats
        var kurd = new[] { ENote.D, ENote.A, ENote.Bflat, ENote.C, ENote.E, ENote.F, ENote.G };
        var scales = MusicStatics.FindScales(kurd);
        Assert.Single(scales);
        Assert.Equal((EScale.Major, ENote.F, false), (scales[0].ScaleType, scales[0].RootNote, scales[0].UseSharp));
        Assert.False(MusicStatics.UseSharp(kurd.ToHashSet(), ENote.D, "D Kurd", true));

        // A pentatonic set fits several scales; the handpan's name picks one of them.
        var pygmy = new HashSet<ENote> { ENote.F, ENote.Aflat, ENote.Bflat, ENote.C, ENote.Eflat };
        // Five notes fit more than one scale, so the set alone is ambiguous. The name "F Pygmy"
        // with F as its ding picks Ab, and an unknown name gives null.
        Assert.True(MusicStatics.FindScales(pygmy).Count > 1);
        Assert.Equal(ENote.Aflat, MusicStatics.GetScaleFromHandpanName("F Pygmy", ENote.F)!.RootNote);
        Assert.Null(MusicStatics.GetScaleFromHandpanName("Unknown", ENote.F));
        // Note 68 is displayed as Ab4.
        Assert.Equal("Ab4", new MusicNote(68, false).GetNoteDisplayName());
    }

    [Fact]
    public void HandpanLayouts()
    {
        var dings = HandpanNotesGenerator.GetDings(1, 0);
        Assert.Equal([EHandpanPart.DingTonefield, EHandpanPart.DingDome], dings.Select(d => d.HandpanPart));
        // The dome's horizontal centre, X plus half its width, is 175 to six decimal places.
        Assert.Equal(175, dings[1].X + dings[1].Width / 2, 6);

        var centred = HandpanNotesGenerator.GetCircleNotes(8, firstNoteCentered: true);
        var symmetric = HandpanNotesGenerator.GetCircleNotes(8, firstNoteCentered: false);
        Assert.Equal(Enumerable.Range(1, 8).Select(i => (EHandpanPart)i), centred.Select(n => n.HandpanPart));
        Assert.Equal(175, centred[0].X + centred[0].Width / 2, 0);
        // Only the centred layout puts its first note's centre at 175. Asking for 3 notes gives no
        // layout at all.
        Assert.NotEqual(175, symmetric[0].X + symmetric[0].Width / 2, 0);
        Assert.Empty(HandpanNotesGenerator.GetCircleNotes(3, true));
        Assert.All(centred, n => Assert.True(n.IsNoteTonefield() && n.IsTunedNote()));
        // The dome counts as a tuned note; the ding's tonefield does not.
        Assert.True(dings[1].IsDingDome() && !dings[0].IsTunedNote());
    }

    [Fact]
    public void SignUpPasswordRules()
    {
        Assert.Null(SignUpValidator.GetError_Password("longenough", checkLength: true));
        Assert.Equal(Renroza.Core.Localization.Common.Field_FieldRequired, SignUpValidator.GetError_Password("  ", checkLength: true));
        // "short" has 5 characters and fails only when length is checked. A whitespace-only
        // password is reported as a required field instead.
        Assert.Equal(SignUpValidator.PasswordError_TooShort(), SignUpValidator.GetError_Password("short", checkLength: true));
        Assert.Null(SignUpValidator.GetError_Password("short", checkLength: false));
        Assert.Equal(Renroza.Core.Localization.UserAccount.Message_Error_PasswordMismatch, SignUpValidator.GetError_ConfirmPassword("a", "b"));
        Assert.Contains("8", SignUpValidator.PasswordError_TooShort());

        // An address whose top-level domain has more than three letters is valid.
        Assert.True(new EmailAddressCustomAttribute().IsValid("ana@example.info"));
        // An address with no dot in its domain is refused.
        Assert.False(new EmailAddressCustomAttribute().IsValid("ana@example"));
    }
}
