/*
 * Sets up a compile-time JSON serializer context. The System.Text.Json source generator reads the
 * JsonSerializable attributes below and writes the other half of this partial class. That
 * generated half holds metadata and serialization code for each listed type, and for the types
 * reachable through its properties. The generated JsonContext.Default instance and its per-type
 * properties can be handed to JsonSerializer, so reading and writing these types needs no runtime
 * reflection. The context keeps no state of its own, and its options come from the options
 * attribute. A type that is neither listed nor reachable from a listed type has no metadata here,
 * and serializing it through this context fails at run time.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Handpans;
using Renroza.Core.Sync;
using Renroza.Core.TabLibrary;
using Renroza.Services;

namespace Renroza
{
    // WriteIndented makes output written through this context multi-line and indented, which makes
    // it larger but easier to read. PropertyNameCaseInsensitive affects only reading: a JSON
    // property named userid still matches UserId on the model. A closed generic collection such as
    // List<CourseModel> is a separate root type from its element type, so CourseModel and
    // List<CourseModel> each need an entry. In the same way, reading a top-level JSON array
    // straight into List<Guid> or List<string> depends on that list type being listed. The int,
    // string, bool and DateTime entries let those values be read or written as top-level JSON on
    // their own.
    [JsonSourceGenerationOptions(WriteIndented = true, PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(System.DateTime))]
    [JsonSerializable(typeof(int))]
    [JsonSerializable(typeof(string))]
    [JsonSerializable(typeof(bool))]
    [JsonSerializable(typeof(List<string>))]
    [JsonSerializable(typeof(UserModel))]
    [JsonSerializable(typeof(PricingTableModel))]
    [JsonSerializable(typeof(Settings))]
    [JsonSerializable(typeof(UserSessionDto))]
    [JsonSerializable(typeof(Renroza.Services.AutoSaveReport))]
    [JsonSerializable(typeof(Renroza.Services.AutoSaveItem))]
    [JsonSerializable(typeof(Renroza.Services.DismissedData))]
    [JsonSerializable(typeof(NotificationToastDto))]
    [JsonSerializable(typeof(CancelOrRenewSubscriptionResponse))]
    [JsonSerializable(typeof(BillingPortalOptions))]
    [JsonSerializable(typeof(UpgradeToPremiumRequest))]
    [JsonSerializable(typeof(StartTrialResponse))]
    [JsonSerializable(typeof(ConfirmEmailResponse))]
    [JsonSerializable(typeof(ConfirmEmailRequest))]
    [JsonSerializable(typeof(SignUpRequest))]
    [JsonSerializable(typeof(SignUpResponse))]
    [JsonSerializable(typeof(RefreshSessionResponse))]
    [JsonSerializable(typeof(RefreshSessionRequest))]
    [JsonSerializable(typeof(LoginResponse))]
    [JsonSerializable(typeof(LoginRequest))]
    [JsonSerializable(typeof(NoContent))]
    [JsonSerializable(typeof(TabLibraryDTO))]
    [JsonSerializable(typeof(FilterSearchResults))]
    [JsonSerializable(typeof(FilterSearchParams))]
    [JsonSerializable(typeof(TablatureSearchResults))]
    [JsonSerializable(typeof(TablatureSearchParams))]
    [JsonSerializable(typeof(PublishedTablatureDto))]
    [JsonSerializable(typeof(MinimizedTablatureDto))]
    [JsonSerializable(typeof(List<CatalogHandpanItem>))]
    [JsonSerializable(typeof(CatalogHandpan))]
    [JsonSerializable(typeof(CommitResponse))]
    [JsonSerializable(typeof(CommitRequest))]
    [JsonSerializable(typeof(CoursePullResponse))]
    [JsonSerializable(typeof(CoursePullRequest))]
    [JsonSerializable(typeof(CoursePushRequest))]
    [JsonSerializable(typeof(CoursePushResponse))]
    [JsonSerializable(typeof(HandpanPullResponse))]
    [JsonSerializable(typeof(HandpanPullRequest))]
    [JsonSerializable(typeof(HandpanPushRequest))]
    [JsonSerializable(typeof(HandpanPushResponse))]
    [JsonSerializable(typeof(PullResponse))]
    [JsonSerializable(typeof(PullRequest))]
    [JsonSerializable(typeof(PushResponse))]
    [JsonSerializable(typeof(PushRequest))]
    [JsonSerializable(typeof(UserPublishedTabsResponse))]
    [JsonSerializable(typeof(TablatureUploadResponse))]
    [JsonSerializable(typeof(UserNotificationReponse))]
    [JsonSerializable(typeof(UserNotificationRequest))]
    [JsonSerializable(typeof(CourseModel))]
    [JsonSerializable(typeof(List<CourseModel>))]
    [JsonSerializable(typeof(Renroza.Core.Sync.CourseInitialPullResult))]
    [JsonSerializable(typeof(BadRequestPayload))]
    [JsonSerializable(typeof(SignUpErrors))]
    [JsonSerializable(typeof(TablatureUploadForm))]
    [JsonSerializable(typeof(List<TablatureUploadError>))]
    [JsonSerializable(typeof(LikeTablatureRequest))]
    [JsonSerializable(typeof(LastActivityUpdateDto))]
    [JsonSerializable(typeof(List<Guid>))]
    [JsonSerializable(typeof(RejectTablatureSubmissionDto))]
    [JsonSerializable(typeof(LogoutDto))]
    [JsonSerializable(typeof(ChangePasswordModel))]
    [JsonSerializable(typeof(ResetPasswordModel))]
    [JsonSerializable(typeof(Bar))]
    [JsonSerializable(typeof(Beat))]
    [JsonSerializable(typeof(BeatSubdivision))]
    [JsonSerializable(typeof(SplitSubdivision))]
    [JsonSerializable(typeof(TablatureNote))]
    [JsonSerializable(typeof(List<Beat>))]
    [JsonSerializable(typeof(List<BeatSubdivision>))]
    [JsonSerializable(typeof(List<SplitSubdivision>))]
    [JsonSerializable(typeof(ENotation))]
    [JsonSerializable(typeof(NoteEffect))]
    [JsonSerializable(typeof(NotepanColor))]
    [JsonSerializable(typeof(MusicNote))]
    [JsonSerializable(typeof(ENote))]
    [JsonSerializable(typeof(SubmissionStatusChangedNotification))]
    [JsonSerializable(typeof(TablatureSubmittedNotification))]
    [JsonSerializable(typeof(TablatureUpdatedNotification))]
    [JsonSerializable(typeof(TablaturePublishedNotification))]
    [JsonSerializable(typeof(TablatureDeletedNotification))]
    internal partial class JsonContext : JsonSerializerContext
    {
    }
}
