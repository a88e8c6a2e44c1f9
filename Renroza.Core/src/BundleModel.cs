namespace Renroza.Core;

/// <summary>
/// Root content of a bundle file (a course): sections and lessons, each lesson a tablature.
/// </summary>
public class BundleModel : BundleSectionModel, IPanFileContent
{
    public string Author { get; set; }

    public BundleModel()
    {
        ItemType = BundleItemType.Bundle;
        Items = new List<BundleSectionModel>();
    }
}
