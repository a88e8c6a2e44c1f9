/*
 * One of the four note slots of a column: the notation it plays, an effect, a velocity, grace and
 * finger-roll flags, a background colour and, while the slot is empty, a desired note it can keep
 * as a placeholder. SetNote, Reset, CopyValuesFrom, Restore and FromModel all end in SetValues, so
 * each of them replaces every stored value together. The owning SplitSubdivision links the slot to
 * its track, which checks notations and turns them into visuals and handpan parts; the JSON
 * constructor leaves that link unset.
 */
using System.Text.Json.Serialization;
using Renroza.Core;
using Renroza.UndoRedo;
using Renroza.ViewModels;

namespace Renroza;
public class TablatureNote
{
    [JsonInclude] public ENotation Note { get; set; }
    [JsonInclude] public NoteEffect Effect;
    [JsonInclude] public bool IsGraceNote;
    [JsonInclude] public bool IsFingerRoll;
    /// <summary>
    /// Slot number 0 to 3 in the column; slots 0 and 1 count as the right hand.
    /// </summary>
    [JsonInclude] public int NoteIndex;
    [JsonInclude] public RenrozaColor Background;
    [JsonInclude] public MusicNote? DesiredNote { get; set; }

    public SplitSubdivision Subdivision;
    /// <summary>
    /// Index into the column's volume levels; 2 is also the value Reset puts back.
    /// </summary>
    [JsonInclude] public int Velocity = 2;

    public double PositionSeconds;
    public string SampleName;
    public float Volume;

    public int SubdivisionIndex => Subdivision.Index;

    public TrackViewModel Track => Subdivision
        .BeatSubdivision
        .Beat
        .Bar
        .Track;

    // Required for json serialization
    [JsonConstructor]
    public TablatureNote() { }

    public TablatureNote(SplitSubdivision subdivision, int noteIndex)
    {
        NoteIndex = noteIndex;
        this.Subdivision = subdivision;
    }

    public bool IsRightHand()
    {
        return NoteIndex == 0 || NoteIndex == 1;
    }

    public bool HasNote()
    {
        return Note != ENotation.None;
    }

    public bool HasDesiredNote()
    {
        return DesiredNote != null;
    }

    public bool HasNoteOrDesiredNote()
    {
        return HasNote() || HasDesiredNote();
    }

    public VisualNotation? GetVisualNotation(bool showNoteNames)
    {
        // A desired note alone does not count, so a placeholder slot draws nothing here.
        if (Note == ENotation.None)
        {
            return null;
        }

        return Track.GetVisualNotation(Note, showNoteNames);
    }

    public string GetEffectNotation()
    {
        return Effect.GetVisualNotation();
    }

    public EHandpanPart GetHandpanPart()
    {
        if (!HasNote())
        {
            return EHandpanPart.None;
        }

        ENotation notation = Note;
        // The three finger-roll notations have no handpan part of their own; they map to the
        // right- or left-hand variant of their note by slot, so slot 1 gives the right-hand one
        // and slot 2 the left.
        switch (Note)
        {
            case ENotation.Handpan_Fingerroll_Gýý:
                notation = IsRightHand() ? ENotation.Handpan_Gýý_R : ENotation.Handpan_Gýý_L;
                break;
            case ENotation.Handpan_Fingerroll_Aaa:
                notation = IsRightHand() ? ENotation.Handpan_Aaa_R : ENotation.Handpan_Aaa_L;
                break;
            case ENotation.Handpan_Fingerroll_C3:
                notation = IsRightHand() ? ENotation.Handpan_C3_R : ENotation.Handpan_C3_L;
                break;
        }

        return notation.ToHandpanPart();
    }

    public void SetNote(ENotation notation, NoteEffect? effect = null, MusicNote? desiredNote = null)
    {
        // Clearing keeps only the desired note passed in, which defaults to null, so a plain clear
        // drops the placeholder too.
        if (notation == ENotation.None)
        {
            Reset(true);
            DesiredNote = desiredNote;
            return;
        }

        Note = notation;
        // A real note replaces any placeholder.
        DesiredNote = null;

        // With no effect given the current one is kept, and it still falls back to None when the
        // new notation cannot carry it, e.g. anything but Muted once the slot holds a ding
        // tonefield.
        if (effect != null)
        {
            Effect = effect.Value;
        }

        if (!CanApplyEffect(this.Effect))
        {
            this.Effect = NoteEffect.None;
        }
    }

    public bool CanApplyEffect(NoteEffect effect)
    {
        // Tonefield and ding notes take any effect, ding tonefields take only Muted, and an empty
        // slot takes none, not even None.
        if (HasNote() && (
            effect == NoteEffect.None ||
            Note.IsTonefieldNotation() ||
            Note.IsDingNotation() ||
            Note.IsDingTonefieldNotation() && effect == NoteEffect.Muted))
        {
            return true;
        }

        return false;
    }

    public void Reset(bool resetPlaceholder = true)
    {
        // Velocity goes back to 2 and both flags clear, while Background is passed through
        // unchanged; with resetPlaceholder false the desired note is kept.
        MusicNote musicNote = resetPlaceholder ? null : DesiredNote;
        SetValues(ENotation.None, NoteEffect.None, 2, false, false, Background, musicNote);
    }

    public void CopyValuesFrom(TablatureNote note)
    {
        SetValues(note.Note, note.Effect, note.Velocity, note.IsGraceNote, note.IsFingerRoll, note.Background, note.DesiredNote);
    }

    public NoteSnapshot Snapshot()
    {
        return new NoteSnapshot(this);
    }

    public void Restore(NoteSnapshot snapshot)
    {
        // Background is set first so it also survives the Reset branch, which passes the current
        // background through.
        Background = snapshot.Background;
        // The snapshot is taken when it is fully empty, when there is no track to check against,
        // or when the track accepts its notation; otherwise the slot is cleared, desired note
        // included.
        if ((snapshot.Note == ENotation.None && snapshot.DesiredNote == null) || Track == null || Track.IsValidNotation(snapshot.Note))
        {
            SetValues(snapshot.Note, snapshot.Effect, snapshot.NuanceLevel, snapshot.IsGraceNote, snapshot.IsFingerRoll, snapshot.Background, snapshot.DesiredNote);
        }
        else
        {
            Reset();
        }
    }

    public void FromModel(NoteModel model)
    {
        ENotation note = (ENotation)model.Note;
        NoteEffect noteEffect = (NoteEffect)model.Effect;
        RenrozaColor background = (RenrozaColor)model.Background;
        MusicNote desiredNote = null;
        // An octave of 0 or less means the model stored no desired note.
        if (model.DesiredNote_Octave > 0)
        {
            desiredNote = new MusicNote((ENote)(int)model.DesiredNote_Note, (int)model.DesiredNote_Octave);
        }

        SetValues(note, noteEffect, model.NuanceLevel, model.IsGraceNote, model.IsFingerRoll, background, desiredNote);
    }

    private void SetValues(ENotation note, NoteEffect effect, int nuanceLevel, bool isGraceNote, bool isFingerRoll, RenrozaColor background, MusicNote desiredNote)
    {
        // All seven values are written together, so every caller replaces the whole state of the
        // slot.
        this.Note = note;
        this.Effect = effect;
        this.Velocity = nuanceLevel;
        this.IsGraceNote = isGraceNote;
        this.IsFingerRoll = isFingerRoll;
        this.Background = background;
        this.DesiredNote = desiredNote;
    }
}
