/*
 * Keeps the time each global notification type was last seen. The time constructor fills every
 * type below GLOBAL_LAST, and GetOldestDate reports the earliest stored time.
 */
namespace Renroza.Core;

public class GlobalNotificationLastSeen
{
    public Dictionary<ENotificationType, DateTime> Map { get; set; } = new();

    public GlobalNotificationLastSeen()
    {
        
    }

    public GlobalNotificationLastSeen(DateTime time)
    {
        // Walks the integer values from 0 to GLOBAL_LAST minus one; each passes IsGlobal, so every
        // one is stored.
        for (int i = 0; i < (int)ENotificationType.GLOBAL_LAST; i++)
        {
            Add((ENotificationType)i, time);
        }
    }

    public void Add(ENotificationType type, DateTime time)
    {
        // Non-global types are dropped without notice, and Dictionary.Add throws if the type is
        // already present.
        if (type.IsGlobal())
        {
            Map.Add(type, time);
        }
    }

    public DateTime GetOldestDate()
    {
        // Starting from the current UTC time means an empty map returns now and any stored time
        // later than now is ignored; e.g. entries an hour ago and a day ago yield the day-ago one.
        var date = DateTime.UtcNow;
        foreach (var item in Map)
        {
            if (item.Value < date)
            {
                date = item.Value;
            }
        }

        return date;
    }
}
