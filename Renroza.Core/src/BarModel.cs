/*
 * Per-bar tablature data: beat count, line break, section labels and a completion flag.
 */
namespace Renroza.Core;

public class BarModel
{
    public byte NumberOfBeats;
    public bool IsLineBreak;
    public string Section;
    public string Subsection;
    public bool IsCompleted;
}
