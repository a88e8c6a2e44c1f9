/*
 * Defines the entry shown in the section list: an observable name, bar index, selection flag and
 * visibility flag, plus a back-reference to the manager that owns it. The two subclasses differ
 * only in fixing `IsSubsection`, so the manager can tell the entries apart.
 */
namespace Renroza.ViewModels;

public class BaseSectionViewModel : BaseViewModel
{
    public EditorModule_SectionManager Host
    {
        get => _host;
        set => this.Set(ref _host, value, "Host");
    }

    public string Name
    {
        get => _name;
        set => this.Set(ref _name, value, "Name");
    }

    /// <summary>
    /// The manager shifts this in place when bars are inserted or removed, instead of recreating
    /// the entry.
    /// </summary>
    public int BarIndex
    {
        get => _barIndex;
        set => this.Set(ref _barIndex, value, "BarIndex");
    }

    public bool IsSubsection
    {
        get => _isSubsection;
        set => this.Set(ref _isSubsection, value, "IsSubsection");
    }

    /// <summary>
    /// `UpdateSelection` recomputes this for every entry.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set => this.Set(ref _isSelected, value, "IsSelected");
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => this.Set(ref _isVisible, value, "IsVisible");
    }

    private EditorModule_SectionManager _host;

    private string _name;

    private int _barIndex;

    private bool _isSubsection;

    private bool _isSelected;

    /// <summary>
    /// Starts visible. Only subsections are hidden later, through `ShowSubsections`.
    /// </summary>
    private bool _isVisible = true;

    public BaseSectionViewModel()
    {
    }

    public BaseSectionViewModel(EditorModule_SectionManager host, int barIndex, string name)
    {
        Name = name;
        BarIndex = barIndex;
        Host = host;
    }
}
/// <summary>
/// Both constructors set the flag, so entries built with object initializers are classified the
/// same way as those built with a bar index.
/// </summary>
public class SectionViewModel : BaseSectionViewModel
{
    public SectionViewModel()
    {
        IsSubsection = false;
    }

    public SectionViewModel(EditorModule_SectionManager host, int barIndex, string name) : base(host, barIndex, name)
    {
        IsSubsection = false;
    }
}
public class SubsectionViewModel : BaseSectionViewModel
{
    public SubsectionViewModel()
    {
        IsSubsection = true;
    }

    public SubsectionViewModel(EditorModule_SectionManager host, int barIndex, string name) : base(host, barIndex, name)
    {
        IsSubsection = true;
    }
}
