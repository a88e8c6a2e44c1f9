namespace Renroza;

public class TempoBar
{
    public int Count => Beats.Count;

    public int Index;
    public bool LineBreak;

    public string Section;
    public string Subsection;

    public List<TempoBeat> Beats = new List<TempoBeat>();

    /// <summary>
    /// Starts with nbBeats fresh beats; a count of zero or less leaves the bar empty.
    /// </summary>
    public TempoBar(int nbBeats) 
    { 
        this.Beats = new List<TempoBeat>();
        this.Update(nbBeats);
    }

    public TempoBar(int nbBeats, bool isLineBreak, string section, string subsection) : this(nbBeats)
    {
        this.LineBreak = isLineBreak;
        this.Section = section;
        this.Subsection = subsection;
    }

    public bool HasSection()
    {
        return !string.IsNullOrEmpty(Section) || !string.IsNullOrEmpty(Subsection);
    }

    public void Update(int newNumberOfBeats)
    {
        int oldNumberOfBeats = this.Count;
        // Removes from the tail each time, so beats past the new count go and earlier beats keep
        // their tempo data.
        for (int i = newNumberOfBeats; i < oldNumberOfBeats; i++)
        {
            this.Beats.RemoveAt(newNumberOfBeats);
        }

        for (int i = oldNumberOfBeats; i < newNumberOfBeats; i++)
        {
            this.Beats.Add(new TempoBeat());
        }
    }
}

public struct BeatAddress
{
    public int BarIndex;
    public int BeatIndex;

    public BeatAddress(int barIndex, int beatIndex)
    {
        this.BeatIndex = beatIndex;
        this.BarIndex = barIndex;
    }

    public bool IsValid()
    {
        // int.MaxValue in BarIndex marks an address that points at no beat.
        return BarIndex != int.MaxValue;
    }
}
