/*
 * Plain data shapes for a handpan: a named list of notes, each with a label, a pitch, and a
 * placement, size and rotation.
 */
using System.Collections.Generic;

namespace Renroza.Plugin;

public class Handpan
{
    public string Name { get; set; }
    public List<HandpanNote> Notes { get; set; }
}

public class HandpanNote
{
    public string Number { get; set; }
    public int Pitch { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Rotation { get; set; }
}
