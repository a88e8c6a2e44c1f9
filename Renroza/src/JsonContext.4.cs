/*
 * Declares a compile-time System.Text.Json serializer context, which holds the serialization
 * metadata for the app's data. The source generator reads the attributes on the partial
 * JsonContext class and fills in the rest of the class. It produces a JsonTypeInfo for each listed
 * type, exposed as JsonContext.Default.TypeName. Callers hand that type info to JsonSerializer, so
 * serializing needs no runtime reflection over these types. The context keeps no state beyond the
 * generated metadata, and its members can be used in any order.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Handpans;
using Renroza.Core.Sync;
using Renroza.Core.TabLibrary;

namespace Renroza;

// Each JsonSerializable entry makes a root type with its own generated property. For example,
// LoginRequest becomes JsonContext.Default.LoginRequest and List<Guid> becomes ListGuid. Types
// reached only through a listed type's properties also get metadata, but they get no named
// property. A new payload type must be added here before it can be passed through this context.
// The options attribute applies to every entry. PropertyNameCaseInsensitive lets "userName" and
// "UserName" bind to the same property on read, and WriteIndented writes multi-line, indented
// JSON.
[JsonSerializable(typeof(DateTime))]
[JsonSerializable(typeof(int))]
[JsonSerializable(typeof(string))]
[JsonSerializable(typeof(bool))]
[JsonSerializable(typeof(List<string>))]
[JsonSerializable(typeof(UserModel))]
[JsonSerializable(typeof(PricingTableModel))]
[JsonSerializable(typeof(Settings))]
[JsonSerializable(typeof(UserSessionDto))]
[JsonSerializable(typeof(Services.AutoSaveReport))]
[JsonSerializable(typeof(Services.AutoSaveItem))]
[JsonSerializable(typeof(Services.DismissedData))]
[JsonSerializable(typeof(NotificationToastDto))]
[JsonSerializable(typeof(CancelOrRenewSubscriptionResponse))]
[JsonSerializable(typeof(BillingPortalOptions))]
[JsonSerializable(typeof(UpgradeToPremiumRequest))]
[JsonSerializable(typeof(StartTrialResponse))]
[JsonSerializable(typeof(ConfirmEmailResponse))]
[JsonSerializable(typeof(ConfirmEmailRequest))]
[JsonSerializable(typeof(SignUpRequest))]
[JsonSerializable(typeof(SignUpResponse))]
[JsonSerializable(typeof(Core.API.RefreshSessionResponse))]
[JsonSerializable(typeof(Core.API.RefreshSessionRequest))]
[JsonSerializable(typeof(LoginResponse))]
[JsonSerializable(typeof(LoginRequest))]
[JsonSerializable(typeof(Services.NoContent))]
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
[JsonSerializable(typeof(CourseInitialPullResult))]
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

// would be non-covariant
[JsonSerializable(typeof(List<Beat>))]
[JsonSerializable(typeof(List<BeatSubdivision>))]
[JsonSerializable(typeof(List<SplitSubdivision>))]

[JsonSerializable(typeof(ENotation))]
[JsonSerializable(typeof(NoteEffect))]
[JsonSerializable(typeof(RenrozaColor))]
[JsonSerializable(typeof(MusicNote))]
[JsonSerializable(typeof(ENote))]

// To register our custom notification types for Signal-R
// Although these need to be decorated with [JsonDerivedType] attributes for polymorphic serialization.
// https://learn.microsoft.com/en-us/dotnet/standard/serialization/system-text-json/polymorphism
[JsonSerializable(typeof(SubmissionStatusChangedNotification))]
[JsonSerializable(typeof(TablatureSubmittedNotification))]
[JsonSerializable(typeof(TablatureUpdatedNotification))]
[JsonSerializable(typeof(TablaturePublishedNotification))]
[JsonSerializable(typeof(TablatureDeletedNotification))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, WriteIndented = true)]
// ReSharper disable once UnusedType.Global
// ReSharper disable once PointlessMemberAccessQualifier
internal partial class JsonContext : JsonSerializerContext;
