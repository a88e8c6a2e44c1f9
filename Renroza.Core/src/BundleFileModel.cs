/*
 * A bundle entry that carries one tablature, with an id and a link. Its constructor sets ItemType
 * to Tablature, and bundle traversal treats it as a leaf.
 */
namespace Renroza.Core;

public class BundleFileModel : BundleSectionModel
{
    public string Id { get; set; }
    public TablatureModel Tablature { get; set; }
    public string Link { get; set; }

    /// <summary>
    /// Constructor not used by JsonReader
    /// </summary>
    public BundleFileModel(string name, TablatureModel tablature, string link, string id)
    {
        ItemType = BundleItemType.Tablature;
        Name = name;
        Tablature = tablature;
        Link = link;
        Id = id;
    }
}
