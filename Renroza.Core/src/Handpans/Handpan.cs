
namespace Renroza.Core.Handpans;

public abstract class Handpan
{
    public Guid Id { get; set; }
    public string Name { get; set; }

    /// <summary>
    /// Identifier of the mutant notes
    /// </summary>
    public int MutantNotesLayoutId { get; set; }

    public ICollection<HandpanNote> Notes { get; set; } = new List<HandpanNote>();

    /// <summary>
    /// Set to true if the first tuned note should be placed at center of the display in the tablature editor
    /// </summary>
    public bool IsFirstNoteCentered { get; set; }

    public HashSet<int> GetNoteValues()
    {
        List<int> noteValues = [];
        foreach (var note in Notes)
        {
            var noteSample = note.GetNoteSample();
            // Notes that are not tuned or have octave 0 give no sample and are left out of the
            // values.
            if (noteSample == null) continue;
            var value = MusicStatics.GetNumericValue(noteSample);
            noteValues.Add(value);
        }

        // Values are sorted ascending and duplicates collapse, so a repeated pitch counts once and
        // iteration follows the sorted order.
        return noteValues.OrderBy(v => v).ToHashSet();
    }

    public string GetBlueprint()
    {
        var noteValues = GetNoteValues();
        // First() throws when no note yields a sample, so a handpan with no tuned, octave-set
        // notes has no blueprint.
        var offset = noteValues.First();
        var noteValuesFromZero = noteValues.Select(value => value - offset);

        // The joined string uses the zero-based values, so two handpans
        // with the same intervals but different keys give the same blueprint.
        return string.Join(',', noteValuesFromZero);
    }
}
