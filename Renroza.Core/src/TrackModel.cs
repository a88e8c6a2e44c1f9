namespace Renroza.Core;

public class TrackModel
{
    /// <summary>
    /// The track name (tempo, handpan)
    /// </summary>
    public string Name { get; set; }
    
    /// <summary>
    /// Stored as a single byte, so 0 to 255.
    /// </summary>
    public byte Volume { get; set; }
    /// <summary>
    /// The rotation used for the graphical rendering (zoom Hand pan, main zone)
    /// </summary>
    public double InstrumentRotation { get; set; }

    /// <summary>
    /// The list of beat
    /// </summary>
    public List<BeatModel> Beats { get; set; }

    /// <summary>
    /// The list of subDivison who are not created equals
    /// </summary>
    public List<SplitSubdivisionModel>? SplitSubdivisions { get; set; }

    /// <summary>
    /// The list of note
    /// </summary>
    public List<NoteModel> Notes { get; set; }

    /// <summary>
    /// The list of text annotation
    /// </summary>
    public List<AnnotationModel> Annotations { get; set; }

    /// <summary>
    /// The hand pan
    /// </summary>
    public TrackHandpan HandpanModel { get; set; }
}
