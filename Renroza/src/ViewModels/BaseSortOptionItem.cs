namespace Renroza.ViewModels;

/// <summary>
/// A sort choice as the sort combo boxes show it (the "sortOptions" templates bind Name).
/// </summary>
public class BaseSortOptionItem
{
    public string Name { get; set; } = "";

    public override string ToString() => Name;
}
