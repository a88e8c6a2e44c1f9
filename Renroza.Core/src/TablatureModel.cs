/*
 * Content of a single tablature: name, artist and info text, plus its tracks, bars and tempo
 * changes.
 */
namespace Renroza.Core;

public class TablatureModel : IPanFileContent
{
    public string Name { get; set; }
    public string Artist { get; set; }
    public string Infos { get; set; }
    
    public List<TrackModel> Tracks { get; set; }

    public List<BarModel> Bars { get; set; }

    public List<TempoVariationModel> TempoVariations { get; set; }
}
