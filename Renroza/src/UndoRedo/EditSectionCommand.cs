using Renroza.UndoRedo;

namespace Renroza.ViewModels;

/// <summary>
/// Sets the section and subsection names of the selected bar; empty names remove them.
/// </summary>
public class EditSectionCommand : UndoableCommand
{
    public string NewSection;
    public string NewSubsection;

    private string _previousSection;
    private string _previousSubsection;

    /// <summary>
    /// The names the bar already has change nothing and fail.
    /// </summary>
    public override TryExecuteResult TryExecute()
    {
        var bar = TempoTrack.Bars[SelectedBarIndex];
        _previousSection = bar.Section;
        _previousSubsection = bar.Subsection;
        if ((_previousSection ?? string.Empty) == NewSection && (_previousSubsection ?? string.Empty) == NewSubsection)
        {
            return Fail();
        }
        return new TryExecuteResult(success: true, Execute());
    }

    public override Selection Execute()
    {
        return SetSection(NewSection, NewSubsection);
    }

    public override Selection Unexecute()
    {
        return SetSection(_previousSection, _previousSubsection);
    }

    private Selection SetSection(string section, string subsection)
    {
        var bar = TempoTrack.Bars[SelectedBarIndex];
        bar.Section = section;
        bar.Subsection = subsection;
        Tablature.Editor!.Sections.OnSectionUpdated(SelectedBarIndex);
        Tablature.RedrawSection = new Vector1(SelectedBarIndex);
        return Selection;
    }
}
