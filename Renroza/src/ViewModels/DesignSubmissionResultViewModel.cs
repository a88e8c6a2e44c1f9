/*
 * Presets a result row as accepted, with fixed title, artist, scale and message text.
 */
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class DesignSubmissionResultViewModel : SubmissionResultViewModel
{
    public DesignSubmissionResultViewModel()
    {
        Title = "When the Wind Talks";
        Artist = "Malte Marten";
        Scale = "C# Annaziska 13";
        // Status is a literal here, not the localized text the payload constructor picks, and it
        // must be kept in step with IsAccepted by hand.
        Status = "Accepted";
        IsAccepted = true;
        Message = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip";
    }
}
