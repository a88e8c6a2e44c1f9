/*
 * Carries one submission result row: title, scale, artist, reviewer message and whether it was
 * accepted. The payload constructor copies these from a status-change payload and picks a
 * localized Status text from the accepted flag.
 */
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class SubmissionResultViewModel
{
    public bool IsAccepted { get; set; }
    public string Status { get; set; }
    public string Title { get; set; }
    public string Scale { get; set; }
    public string Artist { get; set; }
    public string Message { get; set; }
    
    public SubmissionResultViewModel()
    {
        
    }
    
    public SubmissionResultViewModel(SubmissionStatusChangedNotification payload, bool accepted)
    {
        IsAccepted = accepted;
        Title = payload.Title;
        Scale = payload.Scale;
        Artist = payload.Artist;
        Message = payload.Message;
        
        if (accepted)
        {
            Status = MyTabs.PublishedTabs_SubmissionDetails_Accepted;
        }
        else
        {
            Status = MyTabs.PublishedTabs_SubmissionDetails_Rejected;
        }
    }
}
