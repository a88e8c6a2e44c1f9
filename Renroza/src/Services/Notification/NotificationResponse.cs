/*
 * Declares whether a notification has been seen, and which kind of provider supplies a toast:
 * automatic reports, premium-required cases or sync conflicts.
 */
using System.Text.Json;
using Renroza.Core;

namespace Renroza.Services.Notification;

public enum NotificationStatus { Unseen, Seen }
public enum ToastProviderType
{
    AutomaticReport, NeedPremium_Feature, NeedPremium_TabLibraryFile, NeedPremium_PersonalFile, NeedPremium_Transposition,
    CourseSyncConflict, FileSyncConflict, SaveSyncConflict
}
