namespace Renroza.Services.Handpan;

/// <summary>
/// A personal handpan as the lists show it: id, name, and the numeric values of its notes (sorted
/// ascending, each pitch once) that the transposition previews compare with a tablature's notes.
/// </summary>
public class UserHandpanItem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public HashSet<int> Notes { get; set; } = new();

    public UserHandpanItem() { }

    public UserHandpanItem(ClientUserHandpan handpan)
    {
        Id = handpan.Id;
        Name = handpan.Name;
        Notes = handpan.GetNoteValues();
    }

    /// <summary>
    /// Copies the values of a newer item, so holders of this instance see the change.
    /// </summary>
    public void UpdateValues(UserHandpanItem other)
    {
        Id = other.Id;
        Name = other.Name;
        Notes = other.Notes;
    }
}
