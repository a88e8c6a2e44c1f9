namespace Renroza.Core;

/// <summary>
/// Represent a *.pan file
/// </summary>
public class PanFile
{
    /// <summary>
    /// The value is the constant's own name; it marks that no specific access was given.
    /// </summary>
    public const string DefaultAccessToken = nameof(DefaultAccessToken);

    /// <summary>
    /// A tablature or a bundle
    /// </summary>
    public IPanFileContent Content;

    public bool IsBundle()
    {
        return Content is BundleModel;
    }

    /// <summary>
    /// This variable is very important because it allows to extract course token or other access informations
    /// </summary>
    public string AccessToken = DefaultAccessToken;

    /// <summary>
    /// Will return for ex Pygmy,Integratone
    /// </summary>
    public string GetScales()
    {
        // Lists each handpan name once, in the order it is first found.
        var scales = new List<string>();
        if (Content is TablatureModel model)
        {
            foreach (var track in model.Tracks)
            {
                scales.AddUnique(track.HandpanModel.Name);
            }
        }
        else if (Content is BundleModel bundle)
        {
            // A bundle collects names from every lesson, at any depth.
            bundle.ForEachTablature(tab =>
            {
                foreach (var track in tab.Tracks)
                {
                    scales.AddUnique(track.HandpanModel.Name);
                }
            });
        }
        
        // Joined with commas, e.g. "Pygmy,Integratone"; empty when the content is neither type.
        return string.Join(",", scales);
    }
}
