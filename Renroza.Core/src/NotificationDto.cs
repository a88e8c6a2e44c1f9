using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Renroza.Core;

/// <summary>
/// A notification as the server sends it: its kind, when it was made, and a JSON payload whose
/// shape depends on the kind.
/// </summary>
public class NotificationDto
{
    public Guid Id { get; set; }
    public ENotificationType Type { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Payload { get; set; } = "";
    /// <summary>
    /// Set once the user has marked the notification seen.
    /// </summary>
    public bool IsRead { get; set; }

    public T GetPayload<T>(JsonTypeInfo<T> typeInfo)
    {
        return JsonSerializer.Deserialize(Payload, typeInfo)!;
    }
}
