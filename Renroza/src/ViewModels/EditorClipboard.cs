using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Renroza.ViewModels;

/// <summary>
/// What the editors copied, shared by every open editor: either whole bars or beat subdivisions
/// (the columns of the copied notes). The copies are kept serialized, so each paste gets its own
/// new objects and later edits of the source do not change what was copied.
/// </summary>
public class EditorClipboard
{
    /// <summary>
    /// The same JSON round trip the subdivision paste uses for its snapshots: read-only members
    /// (the links back to the bar, track and tablature) are left out.
    /// </summary>
    private static readonly JsonSerializerOptions _serializerOptions = new()
    {
        IgnoreReadOnlyProperties = true,
        IgnoreReadOnlyFields = true,
        IncludeFields = false,
        TypeInfoResolver = JsonContext.Default
    };

    private List<byte[]>? _bars;
    private List<byte[]>? _subdivisions;

    public bool HasContent => HasBars || HasSubdivisions;
    public bool HasBars => _bars != null;
    public bool HasSubdivisions => _subdivisions != null;

    /// <summary>
    /// Replaces whatever was copied before.
    /// </summary>
    public void CopyBars(IEnumerable<Bar> bars)
    {
        _bars = bars.Select(bar => JsonSerializer.SerializeToUtf8Bytes(bar, _serializerOptions)).ToList();
        _subdivisions = null;
    }

    public void CopySubdivisions(IEnumerable<BeatSubdivision> subdivisions)
    {
        _subdivisions = subdivisions.Select(subdivision => JsonSerializer.SerializeToUtf8Bytes(subdivision, _serializerOptions)).ToList();
        _bars = null;
    }

    /// <summary>
    /// New copies on every call; null when no bars were copied.
    /// </summary>
    public List<Bar>? GetBars()
    {
        return _bars?.Select(bytes => JsonSerializer.Deserialize(bytes, JsonContext.Default.Bar)!).ToList();
    }

    public List<BeatSubdivision>? GetSubdivisions()
    {
        return _subdivisions?.Select(bytes => JsonSerializer.Deserialize(bytes, JsonContext.Default.BeatSubdivision)!).ToList();
    }
}
