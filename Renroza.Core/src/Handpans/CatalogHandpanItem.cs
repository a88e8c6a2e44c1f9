/*
 * Holds a flat copy of a catalog handpan's Id, Name and Scale; both the copying constructor and
 * UpdateValues use the same copy path.
 */
namespace Renroza.Core.Handpans;

/// <summary>
/// Used for list views and navigation
/// </summary>
public class CatalogHandpanItem
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Scale { get; set; }

    public CatalogHandpanItem() { }

    public CatalogHandpanItem(CatalogHandpan handpan)
    {
        UpdateValues(handpan);
    }

    public void UpdateValues(CatalogHandpan handpan)
    {
        this.Id = handpan.Id;
        this.Name = handpan.Name;
        this.Scale = handpan.Scale;
    }
}
