
/*
 * Describes one drawn region of a handpan: its part, position, size, rotation, optional label and
 * pitch. The part classification checks and GetNoteSample together decide whether the region
 * carries a playable pitch.
 */
namespace Renroza.Core.Handpans;

public class HandpanNote
{
    public Guid Id { get; set; }
    public Guid HandpanId { get; set; }

    /// <summary>
    /// Also used to set the color dynamically
    /// </summary>
    public EHandpanPart HandpanPart { get; set; }

    /// <summary>
    /// From left
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// From top
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// Initial width
    /// </summary>
    public double Width { get; set; }

    /// <summary>
    /// Initial height
    /// </summary>
    public double Height { get; set; }

    public double Rotation { get; set; }

    /// <summary>
    /// Text displayed in the middle of the note
    /// </summary>
    public string? CustomNotation { get; set; }

    public ENote NoteName { get; set; }
    public int Octave { get; set; }
    public bool IsDingPitch { get; set; }

    public HandpanNote() { }

    public HandpanNote(double width, double height, double x, double y, double rotation = 0)
    {
        this.Width = width;
        this.Height = height;
        this.X = x;
        this.Y = y;
        this.Rotation = rotation;
    }

    /// <summary>
    /// Sets the geometry through the five-value constructor first, then assigns the part.
    /// </summary>
    public HandpanNote(EHandpanPart handpanPart, double width, double height, double x, double y, double rotation = 0) : this(width, height, x, y, rotation)
    {
        this.HandpanPart = handpanPart;
    }

    /// <summary>
    /// Copies every property except Id and HandpanId, so the copy keeps the default Guid values
    /// until they are assigned.
    /// </summary>
    public HandpanNote(HandpanNote other)
    {
        this.HandpanPart = other.HandpanPart;
        this.Width = other.Width;
        this.Height = other.Height;
        this.Rotation = other.Rotation;
        this.X = other.X;
        this.Y = other.Y;
        this.CustomNotation = other.CustomNotation;

        this.NoteName = other.NoteName;
        this.Octave = other.Octave;
        this.IsDingPitch = other.IsDingPitch;
    }

    /// <summary>
    /// Each check is an inclusive range over EHandpanPart's underlying values, so it depends on the
    /// enum's declaration order; any part declared between the bounds counts as inside.
    /// </summary>
    public bool IsTunedNote() => this.HandpanPart >= EHandpanPart.Tonefield1 && this.HandpanPart <= EHandpanPart.DingDome3;
    public bool IsNoteTonefield() => this.HandpanPart >= EHandpanPart.Tonefield1 && this.HandpanPart <= EHandpanPart.BottomTonefield20;
    public bool IsDingTonefield() => this.HandpanPart >= EHandpanPart.DingTonefield && this.HandpanPart <= EHandpanPart.DingTonefield3;
    public bool IsDingDome() => this.HandpanPart >= EHandpanPart.DingDome && this.HandpanPart <= EHandpanPart.DingDome3;

    /// <summary>
    /// Gives null for parts outside the tuned range or when Octave is 0, which is its default, so a
    /// note whose octave was never set yields no sample; for example, Tonefield1 with Octave 4
    /// gives a sample, and with Octave 0 gives null.
    /// </summary>
    public NoteSample? GetNoteSample()
        => !this.IsTunedNote() || this.Octave == 0 ? null : new(this.NoteName, this.Octave, this.IsDingPitch);
}
