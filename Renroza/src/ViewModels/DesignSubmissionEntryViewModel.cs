/*
 * Presets a submission entry with fixed text and flags, showing a new, unseen, not deleted
 * submission whose file was updated.
 */
namespace Renroza.ViewModels;

public class DesignSubmissionEntryViewModel : SubmissionEntryViewModel
{
    public DesignSubmissionEntryViewModel()
    {
        Command = new DummyCommand();
        Status = "Submitted";
        IsDeleted = false;
        IsNewSubmission = true;
        Seen = false;
        Title = "When the Wind Talks";
        Artist = "Malte Marten";
        UserEmail = "john.doe@mail.example";
        UserName = "Jane Doe";
        FileWasUpdated = true;
    }
}
