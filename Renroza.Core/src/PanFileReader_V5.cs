/*
 * Reads the V5 layout, differing from V4 here only in how a bundle file item is read.
 */
namespace Renroza.Core;

public class PanFileReader_V5 : PanFileReader_V4
{
    protected override BundleFileModel ReadBundleFileItem()
    {
        // Fields must be read in stream order. Name stays empty, and Id is a new GUID on every
        // read.
        var isPsdl = reader.ReadBoolean();
        var numberOfTrack = reader.ReadInt32();
        var id = reader.ReadString();
        var tablature = ReadTablature();
        return new BundleFileModel("", tablature, id, Guid.NewGuid().ToString());
    }
}
