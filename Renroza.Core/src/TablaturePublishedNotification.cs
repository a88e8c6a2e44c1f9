/*
 * A notification that identifies a published tablature by id alone.
 */
namespace Renroza.Core;

public class TablaturePublishedNotification
{
    public string TablatureId { get; set; }
}
