/*
 * Notifications about a tablature change share its id, title and artist, plus the user's email and
 * name. Subclasses add a locale for submissions and an updated-file flag for updates; deletions
 * add nothing.
 */
namespace Renroza.Core;

public class TablatureChangeNotification
{
    public string TablatureId { get; set; }
    public string Title { get; set; }
    public string Artist { get; set; }
    
    public string UserEmail { get; set; }
    public string UserName { get; set; }
    
    /// <summary>
    /// Joins as "Artist - Title", e.g. "X - Y"; a null part becomes empty.
    /// </summary>
    public string GetTablatureName()
    {
        return Artist + " - " + Title;
    }
}

public class TablatureSubmittedNotification : TablatureChangeNotification
{
    public string Locale { get; set; }
}

public class TablatureUpdatedNotification : TablatureChangeNotification
{
    public bool FileWasUpdated { get; set; }
}

public class TablatureDeletedNotification : TablatureChangeNotification
{
 
}
