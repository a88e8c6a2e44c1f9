/*
 * Fills Items directly with four fixed result rows: two accepted (one with an empty message) and
 * two rejected.
 */
using System.Collections.ObjectModel;

namespace Renroza.ViewModels;

public class DesignSubmissionDetailsViewModel : SubmissionDetailsViewModel
{
    public DesignSubmissionDetailsViewModel()
    {
        // Assigning Items bypasses Add, so these rows keep their declared order and are not sorted
        // accepted-first and by title.
        Items = new ObservableCollection<SubmissionResultViewModel>()
        {
            new DesignSubmissionResultViewModel(),
            new DesignSubmissionResultViewModel()
            {
                Message = ""
            },
            new DesignSubmissionResultViewModel()
            {
                Status = "Rejected",
                IsAccepted = false,
            },
            new DesignSubmissionResultViewModel()
            {
                Status = "Rejected",
                IsAccepted = false,
                
            },
        };
    }
}
