/*
 * Turns lists of courses and files that carry sync conflicts into grouped, bindable conflict
 * items, and applies the user's choice to each one. The constructor builds one group per entity
 * that has at least one field pending a decision, with files first and then courses, and then sets
 * the empty-state view. Each of the three commands passes its ConflictItemViewModel parameter to
 * InternalResolveAsync with its own decision. That method asks the resolver and counts each
 * success. It then flags the item as closing, waits, and removes the item along with any group it
 * leaves empty. It also updates group headers after name or folder choices and refreshes the empty
 * state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Sync;
using Renroza.Localization;
using Renroza.Services;

namespace Renroza.ViewModels;

public class ResolveConflictViewModel : BaseViewModel, IConflictHost, IDialogContent
{
    /// <summary>
    /// Incremented only when the resolver reports success. It is a plain field, so bindings get no
    /// notification when it changes.
    /// </summary>
    public int ConflictsResolvedCount;
    /// <summary>
    /// InternalResolveAsync relies on its boolean result to decide whether the UI changes at all.
    /// </summary>
    private readonly ISyncConflictResolver _conflictResolver;

    private ObservableCollection<ConflictualEntityViewModel> _conflicts = new();
    private NoContentViewModel _noContent = new();
    private ICommand? _keepLocalCommand;
    private ICommand? _keepRemoteCommand;
    private ICommand? _keepBothCommand;

    /// <summary>
    /// Leaves the resolver and all three commands unset; the design-time subclasses below use this
    /// constructor.
    /// </summary>
    public ResolveConflictViewModel() { }

    public ResolveConflictViewModel(ISyncConflictResolver conflictResolver, List<ClientUserCourse> courses, List<ClientUserFile> files)
    {
        _conflictResolver = conflictResolver;
        
        KeepLocalCommand = new AsyncCommand(KeepLocalAsync);
        KeepRemoteCommand = new AsyncCommand(KeepRemoteAsync);
        KeepBothCommand = new AsyncCommand(KeepBothAsync);
        
        // Files are built before courses, so file groups come first in Conflicts. SetNoContent has
        // to run after both builds so the empty state reflects the final count.
        BuildFiles(files);
        BuildCourses(courses);
        SetNoContent();
    }
    
    public ObservableCollection<ConflictualEntityViewModel> Conflicts { get => _conflicts; set { if (Equals(_conflicts, value)) return; _conflicts = value; OnPropertyChanged(nameof(Conflicts)); } }
    public NoContentViewModel NoContent { get => _noContent; set { if (Equals(_noContent, value)) return; _noContent = value; OnPropertyChanged(nameof(NoContent)); } }
    public ICommand? KeepLocalCommand { get => _keepLocalCommand; set { if (Equals(_keepLocalCommand, value)) return; _keepLocalCommand = value; OnPropertyChanged(nameof(KeepLocalCommand)); } }
    public ICommand? KeepRemoteCommand { get => _keepRemoteCommand; set { if (Equals(_keepRemoteCommand, value)) return; _keepRemoteCommand = value; OnPropertyChanged(nameof(KeepRemoteCommand)); } }
    public ICommand? KeepBothCommand { get => _keepBothCommand; set { if (Equals(_keepBothCommand, value)) return; _keepBothCommand = value; OnPropertyChanged(nameof(KeepBothCommand)); } }

    /// <summary>
    /// Called at construction and after each successful resolution, so the empty-state view follows
    /// removals from Conflicts.
    /// </summary>
    private void SetNoContent()
    {
        if (Conflicts.Count == 0) NoContent.NoMoreConflicts();
        else NoContent.Hide();
    }

    private void BuildCourses(List<ClientUserCourse> courses)
    {
        var cultureInfo = CultureInfo.CurrentUICulture;
        // This is a substring test on the culture name. An "en-GB" UI therefore gets the
        // month-first pattern "MMM dd, yyyy HH:mm", while "de-DE" gets the day-first "dd MMM yyyy
        // HH:mm", formatted with that culture's month names.
        var phoneMonthFormat = cultureInfo.Name.Contains("en") ? "MMM dd, yyyy HH:mm" : "dd MMM yyyy HH:mm";
        
        foreach (var course in courses)
        {
            // Each course gets its own group, which is added to Conflicts only if a conflict item
            // ends up inside it.
            var conflictGroup = new ConflictualEntityViewModel
            {
                Header = course.CourseName,
                SubHeader = course.CourseAuthor
            };
            
            // Courses are checked only for a content-hash conflict, so a course group holds at
            // most one item.
            if (course.Sha256_State == MetadataState.Conflict_PendingDecision)
            {
                // The local side shows both an absolute local time and a relative "ago" string,
                // combined through the localized ModifiedAt format.
                var modifiedLocal = course.FileUpdatedAtUtc.ToLocalTime().ToString(phoneMonthFormat, cultureInfo);
                var modifiedLocalAgo = GenericHelpers.Ago(course.FileUpdatedAtUtc);
                var modifiedLocalHeader = string.Format(Shared.Conflict_Format_ModifiedAt, modifiedLocalAgo, modifiedLocal);
                // Stays empty when there is no remote timestamp, so the remote side of the item
                // shows a blank value.
                var modifiedRemoteHeader = "";

                if (course.FileUpdatedAtUtc_Remote is not null)
                {
                    var modifiedRemote = course.FileUpdatedAtUtc_Remote.Value.ToLocalTime().ToString(phoneMonthFormat, cultureInfo);
                    var modifiedRemoteAgo = GenericHelpers.Ago(course.FileUpdatedAtUtc_Remote.Value);
                    modifiedRemoteHeader = string.Format(Shared.Conflict_Format_ModifiedAt, modifiedRemoteAgo, modifiedRemote);
                }
                
                // VisualParent lets InternalResolveAsync find the group to remove the item from.
                // CanKeepBoth is false here, whereas file content conflicts set it to true.
                conflictGroup.Conflicts.Add(new()
                {
                    VisualParent = conflictGroup,
                    Host = this,
                    Type = SyncEntityType.Course,
                    Metadata = ConflictualMetadata.Sha256,
                    Id = course.CourseId,
                    Description = Shared.Conflict_Description_File,
                    KeepLocalText = Shared.Conflict_Dialog_CTA_KeepLocal,
                    KeepRemoteText = Shared.Conflict_Dialog_CTA_KeepRemote,
                    LocalValue = modifiedLocalHeader,
                    RemoteValue = modifiedRemoteHeader,
                    CanKeepBoth = false,
                });
            }
            
            // Entities with nothing pending produce no group.
            if (conflictGroup.Conflicts.Count > 0) Conflicts.Add(conflictGroup);
        }
    }

    private void BuildFiles(List<ClientUserFile> files)
    {
        var cultureInfo = CultureInfo.CurrentUICulture;
        var phoneMonthFormat = cultureInfo.Name.Contains("en") ? "MMM dd, yyyy HH:mm" : "dd MMM yyyy HH:mm";
                
        // A file group can hold up to three items (name, folder and content), each checked
        // independently of the others.
        foreach (var file in files)
        {
            var conflictGroup = new ConflictualEntityViewModel
            {
                Header = file.Name,
                SubHeader = file.FolderName
            };
                    
            // LocalValue and RemoteValue are the raw names. After resolution, InternalResolveAsync
            // copies the chosen one into the group Header.
            if (file.Name_State == MetadataState.Conflict_PendingDecision)
            {
                conflictGroup.Conflicts.Add(new()
                {
                    VisualParent = conflictGroup,
                    Host = this,
                    Type = SyncEntityType.File,
                    Metadata = ConflictualMetadata.Name,
                    Id = file.Id,
                    Description = Shared.Conflict_Description_Rename,
                    KeepLocalText = Shared.Conflict_Dialog_CTA_Rename_Local,
                    KeepRemoteText = Shared.Conflict_Dialog_CTA_Rename_Remote,
                    LocalValue = file.Name,
                    RemoteValue = file.Name_Remote,
                });
            }

            // The values are folder names, and the chosen one becomes the group SubHeader after
            // resolution.
            if (file.FolderId_State == MetadataState.Conflict_PendingDecision)
            {
                conflictGroup.Conflicts.Add(new()
                {
                    VisualParent = conflictGroup,
                    Host = this,
                    Type = SyncEntityType.File,
                    Metadata = ConflictualMetadata.FolderId,
                    Id = file.Id,
                    Description = Shared.Conflict_Description_Folder,
                    KeepLocalText = Shared.Conflict_Dialog_CTA_Folder_Local,
                    KeepRemoteText = Shared.Conflict_Dialog_CTA_Folder_Remote,
                    LocalValue = file.FolderName,
                    RemoteValue = file.FolderName_Remote,
                });
            }

            // Formatted the same way as course content conflicts, except that keeping both
            // versions is allowed.
            if (file.Sha256_State == MetadataState.Conflict_PendingDecision)
            {
                var modifiedLocal = file.FileUpdatedAtUtc.ToLocalTime().ToString(phoneMonthFormat, cultureInfo);
                var modifiedLocalAgo = GenericHelpers.Ago(file.FileUpdatedAtUtc);
                var modifiedLocalHeader = string.Format(Shared.Conflict_Format_ModifiedAt, modifiedLocalAgo, modifiedLocal);
                var modifiedRemoteHeader = "";

                if (file.FileUpdatedAtUtc_Remote is not null)
                {
                    var modifiedRemote = file.FileUpdatedAtUtc_Remote.Value.ToLocalTime().ToString(phoneMonthFormat, cultureInfo);
                    var modifiedRemoteAgo = GenericHelpers.Ago(file.FileUpdatedAtUtc_Remote.Value);
                    modifiedRemoteHeader = string.Format(Shared.Conflict_Format_ModifiedAt, modifiedRemoteAgo, modifiedRemote);
                }
                
                conflictGroup.Conflicts.Add(new()
                {
                    VisualParent = conflictGroup,
                    Host = this,
                    Type = SyncEntityType.File,
                    Metadata = ConflictualMetadata.Sha256,
                    Id = file.Id,
                    Description = Shared.Conflict_Description_File,
                    KeepLocalText = Shared.Conflict_Dialog_CTA_KeepLocal,
                    KeepRemoteText = Shared.Conflict_Dialog_CTA_KeepRemote,
                    LocalValue = modifiedLocalHeader,
                    RemoteValue = modifiedRemoteHeader,
                    CanKeepBoth = true,
                });
            }
            
            if (conflictGroup.Conflicts.Count > 0) Conflicts.Add(conflictGroup);
        }
    }

    /// <summary>
    /// A parameter that is not a ConflictItemViewModel does nothing; the same holds for the other
    /// two commands.
    /// </summary>
    private async Task KeepLocalAsync(object? parameter)
    {
        if (parameter is ConflictItemViewModel c) await InternalResolveAsync(c, SyncConflictDecision.KeepLocal);
    }
    
    private async Task KeepRemoteAsync(object? parameter)
    {
        if (parameter is ConflictItemViewModel c) await InternalResolveAsync(c, SyncConflictDecision.KeepRemote);
    }
    
    private async Task KeepBothAsync(object? parameter)
    {
        if (parameter is ConflictItemViewModel c) await InternalResolveAsync(c, SyncConflictDecision.KeepBoth);
    }

    /// <summary>
    /// Applies a decision and then reshapes the visible list. The flow is resolve, count, flag as
    /// closing, wait, remove, update headers, and refresh the empty state.
    /// </summary>
    private async Task InternalResolveAsync(ConflictItemViewModel conflict, SyncConflictDecision decision)
    {
        var result = await _conflictResolver.ResolveConflictAsync(conflict, decision);
        // On failure, the item stays in the list and the count is unchanged, so the user can
        // choose again.
        if (!result) return;
        
        ConflictsResolvedCount++;
        
        // The item is flagged and kept in the list for one second before removal, which gives the
        // bound view time to react to IsClosing.
        conflict.IsClosing = true;
        await Task.Delay(1000);
            
        var parent = conflict.VisualParent;
        parent.Conflicts.Remove(conflict);
            
        // Removing the last item of a group removes the whole group from Conflicts.
        if (parent.Conflicts.Count == 0) Conflicts.Remove(parent);

        // The group is still reachable through VisualParent after removal, so its headers are
        // updated even if it has already left the list. For example, with local "a" and remote
        // "b", KeepRemote sets Header to "b". Any decision other than KeepLocal takes the remote
        // value.
        if (conflict.Metadata == ConflictualMetadata.Name)
        {
            conflict.VisualParent.Header = decision == SyncConflictDecision.KeepLocal ? conflict.LocalValue : conflict.RemoteValue;
        }
        else if (conflict.Metadata == ConflictualMetadata.FolderId)
        {
            conflict.VisualParent.SubHeader = decision == SyncConflictDecision.KeepLocal ? conflict.LocalValue : conflict.RemoteValue;
        }
            
        SetNoContent();
    }
}

/// <summary>
/// Design-time sample with three groups, built without a resolver or commands.
/// </summary>
public class DesignResolveConflictViewModel : ResolveConflictViewModel
{
    public DesignResolveConflictViewModel()
    {
        Conflicts = new()
        {
            new DesignConflictGroupViewModel { Header = "When the Wind talks", SubHeader = "" },
            new DesignConflictGroupViewModel_Rename(),
            new DesignConflictGroupViewModel { Header = "The Handpan Cookbook", SubHeader = "Master The Handpan" },
        };
    }
}

/// <summary>
/// Design-time sample that shows only the "no more conflicts" state.
/// </summary>
public class DesignResolveConflictViewModel_NoContent : ResolveConflictViewModel
{
    public DesignResolveConflictViewModel_NoContent()
    {
        NoContent.NoMoreConflicts();
    }
}
