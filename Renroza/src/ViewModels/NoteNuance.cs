namespace Renroza.ViewModels;

/// <summary>
/// A loudness level a note can take (its Velocity, 0 to 4), with the dynamic mark shown for it.
/// </summary>
public class NoteNuance
{
    private static readonly string[] _marks = ["pp", "p", "mf", "f", "ff"];

    public NoteNuance(int level)
    {
        Level = level;
    }

    public int Level { get; }

    public string Text => _marks[Level];

    public override string ToString() => Text;
}
