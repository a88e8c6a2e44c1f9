using System.Text.Json;

namespace Renroza.Services;

public static class JsonHelpers
{
    /// <summary>
    /// The value as JSON text, properties under their own names.
    /// </summary>
    public static string ToJson<T>(T value)
    {
        return JsonSerializer.Serialize(value);
    }
}
