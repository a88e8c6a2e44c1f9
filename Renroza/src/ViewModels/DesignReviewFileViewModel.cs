/*
 * Presets a review dialog model with fixed values in its parameterless constructor, showing an
 * admin-mode review that has a fresh Id, no decision yet, and the same error text HasError
 * produces when no decision is made.
 */
using System;
using Renroza.Core;

namespace Renroza.ViewModels;

public class DesignReviewFileViewModel : ReviewFileViewModel
{
    public DesignReviewFileViewModel()
    {
        CopyEmailCommand = new DummyCommand();
        CopyIdCommand = new DummyCommand();
        
        IsAdminMode = true;
        MustSelectFile = false;
        WantsToUpdateFile = false;
        IsVisible = true;
        SelectedFile = null;
        DialogTitle = "Review Tablature";
        
        // A new Guid string is never empty, so HasError's first check on Id passes here.
        Id = Guid.NewGuid().ToString();
        AcceptSubmission = false;
        UserLanguage = "fr";
        PublishedBy = "Jane Doe | jane.doe@mail.example";
        SubmissionErrorMessage = "Decision (accept/reject) is required.";
    }
}
