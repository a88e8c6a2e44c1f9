/*
 * A handpan as used by a track, with an added custom numbering flag.
 */
using Renroza.Core.Handpans;

namespace Renroza.Core;

public class TrackHandpan : Handpan
{
    public bool UseCustomNumbering;
}
