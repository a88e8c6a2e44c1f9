/*
 * Reads V8 files, where each bundle file item also stores its id, which is kept instead of a
 * generated GUID.
 */
namespace Renroza.Core;

public class PanFileReader_V8 : PanFileReader_V7
{
    protected override BundleFileModel ReadBundleFileItem()
    {
        // The id comes before the link in the stream.
        var id = reader.ReadString();
        var link = reader.ReadString();
        var tablature = ReadTablature();
        return new BundleFileModel("", tablature, link, id);
    }
}
