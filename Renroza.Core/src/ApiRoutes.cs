/*
 * Defines the relative URL paths that the client apps and the web server share, grouped as
 * constants by feature, plus static helpers that turn templated paths into concrete ones by
 * replacing a placeholder such as {id} or {id:guid} with a value. Paths have no leading slash, and
 * every one except the SignalR hub path begins with api/. Each value is const, so it is fixed into
 * every assembly that references it when that assembly is built. Changing a route therefore means
 * rebuilding both the client and the server that use it.
 */
namespace Renroza.Core
{
    /// <summary>
    /// A class to contain all the routes used by WASM/Maui apps to
    /// interact with the ASP.NET WEB server.
    /// </summary>
    public static class ApiRoutes
    {
        //
        // Account Routes

        public const string UserAccount 
            = "api/user-account";

        public const string UpdateEmail
            = "api/update-email";

        public const string UpdateUsername
            = "api/update-username";

        public const string UpdatePassword
            = "api/update-password";

        public const string DismissPaymentNotification
            = "api/dismiss-payment-notification";

        public const string DismissTrialNotification
            = "api/dismiss-trial-notification";

        public const string DeleteAccount 
            = "api/delete-account";

        //
        // Auth Routes

        public const string CreateAccount
            = "api/create-account";

        public const string ConfirmEmail
            = "api/confirm-email";

        public const string ForgotPassword
            = "api/forgot-password";

        public const string SendEmailVerificationCode
            = "api/send-verification-code";
        
        public const string RefreshData
            = "api/user/refresh-data";

        public const string Login
            = "api/auth/login";

        public const string LoginWithToken
            = "api/auth/login-token";

        public const string RefreshSession
            = "api/auth/refresh";

        public const string Logout
            = "api/auth/logout";

        public const string Logout_Unauthorized
            = "api/auth/deferred-logout";

        //
        // Notification Routes

        public const string NotificationsGetAllUnread
            = "api/notifications/unread";

        public const string NotificationsGet
          = "api/notifications/get";

        public const string NotificationsGlobalSeen
           = "api/notifications/global/mark-seen";

        /// <summary>
        /// The {id:guid} segment uses ASP.NET Core route-constraint syntax, so a server route built
        /// from this template only matches a GUID in that position. Clients get a concrete path
        /// through GetNotificationsSeenUrl rather than sending the template itself.
        /// </summary>
        public const string NotificationsSeen
            = "api/notifications/{id:guid}/mark-seen";

        public const string NotificationsSeen_List
            = "api/notifications/mark-seen-list";

        public const string NotificationsSeen_All
            = "api/notifications/user/mark-seen-all";

        /// <summary>
        /// Replaces the whole placeholder, including its :guid suffix. Guid.ToString() gives the
        /// hyphenated lowercase form, so the result has the shape
        /// api/notifications/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx/mark-seen.
        /// </summary>
        public static string GetNotificationsSeenUrl(Guid id)
        {
            return NotificationsSeen.Replace("{id:guid}", id.ToString());
        }

        //
        // Pricing Routes

        public const string GetPricingTable 
            = "api/pricing-table";

        public const string StartTrialPeriod
            = "api/start-trial";

        public const string Checkout
            = "api/checkout";

        public const string CancelOrRenewSubscription
            = "api/subscription/cancel-or-renew";

        public const string CancelPastDueSubscription
            = "api/subscription/cancel-pastdue";

        public const string CustomerPortal
            = "api/subscription/customer-portal";

        public const string UpdatePaymentMethod
            = "api/subscription/update-payment-method";

        //
        // Handpan Catalog Routes

        public const string HandpanCatalogUpload
            = "api/handpans/upload";

        public const string HandpanCatalogUpdate
            = "api/handpans/update";

        /// <summary>
        /// Delete puts {id:guid} before the action, while HandpanCatalogGet puts it after, so each
        /// template needs its own helper.
        /// </summary>
        public const string HandpanCatalogDelete
            = "api/handpans/{id:guid}/delete";

        public const string HandpanCatalogGet
            = "api/handpans/get/{id:guid}";

        public const string HandpanCatalogGetAll
            = "api/handpans/get-list";

        public const string HandpanCatalogGetScales
            = "api/handpans/get-scales";

        /// <summary>
        /// The argument is a Guid, so the inserted text is always a well-formed GUID that the :guid
        /// constraint accepts.
        /// </summary>
        public static string HandpanCatalogDeleteUrl(Guid handpanId)
        {
            return HandpanCatalogDelete.Replace("{id:guid}", handpanId.ToString());
        }

        public static string HandpanCatalogGetUrl(Guid handpanId)
        {
            return HandpanCatalogGet.Replace("{id:guid}", handpanId.ToString());
        }

        //
        // Tab Library Routes

        public const string TabLibraryHomeData
            = "api/tablatures/search/home";

        public const string TabLibrarySearchTabs
            = "api/tablatures/search/tabs";

        public const string TabLibrarySearchFilters
            = "api/tablatures/search/filters";

        public const string TabLibraryUpload
            = "api/tablatures/upload";

        public const string TabLibraryUpdate
            = "api/tablatures/update";

        /// <summary>
        /// Tab-library and course templates use a bare {id} with no constraint. Their helpers
        /// insert any string unchanged, with no URL escaping, so the id passed in must already be a
        /// valid single path segment.
        /// </summary>
        public const string TabLibraryDelete
            = "api/tablatures/{id}/delete";

        public const string TabLibraryDownload
            = "api/tablatures/{id}/download";

        public const string TabLibraryGet
            = "api/tablatures/{id}/get";

        public const string TabLibraryRejectSubmission
            = "api/tablatures/reject-submission";

        public const string TabLibraryAcceptSubmission
            = "api/tablatures/accept-submission";

        public const string TabLibraryGetPublishedByUser
            = "api/tablatures/user-published-tabs";

        public const string TabLibraryUserData
            = "api/tablatures/user-data";

        public const string TabLibraryGetScaleFilters
            = "api/tablatures/get-scale-filters";

        public const string TabLibraryGetTablaturesCount
            = "api/tablatures/count";

        public const string TabLibraryGetFreeTablaturesCount
            = "api/tablatures/free/count";

        public const string TabLibraryGetUserTablaturesCount
            = "api/tablatures/count/{userId}";

        /// <summary>
        /// This template names its placeholder {tablatureId} rather than {id}, and no helper in
        /// this class fills it. A caller must replace that exact text itself.
        /// </summary>
        public const string TabLibraryLike
            = "api/tablatures/{tablatureId}/like";

        /// <summary>
        /// A null id makes string.Replace remove the placeholder, giving api/tablatures//delete; an
        /// empty id gives the same path.
        /// </summary>
        public static string GetTabLibraryDeleteUrl(string id)
        {
            return TabLibraryDelete.Replace("{id}", id);
        }

        public static string TabLibraryGetUrl(string id)
        {
            return TabLibraryGet.Replace("{id}", id);
        }

        public static string GetTabLibraryDownloadUrl(string id)
        {
            return TabLibraryDownload.Replace("{id}", id);
        }

        /// <summary>
        /// Uses the {userId} placeholder, which differs from {id}, so only this helper fills
        /// TabLibraryGetUserTablaturesCount.
        /// </summary>
        public static string GetTabLibraryUserTablaturesCountUrl(string userId)
        {
            return TabLibraryGetUserTablaturesCount.Replace("{userId}", userId);
        }

        //
        // Course Library Routes

        public const string UploadCourse
            = "api/courses/upload";

        public const string UpdateCourse
            = "api/courses/update";

        public const string GetAllCourses
            = "api/courses/get";

        public const string GetCourseAuthors
            = "api/courses/get-authors";

        public const string GetCourse
            = "api/courses/{id}/get";

        public const string DeleteCourse
            = "api/courses/{id}/delete";

        public const string DownloadOriginalCourse
            = "api/courses/{id}/download";

        /// <summary>
        /// The course helpers follow the same bare {id} rule as the tab-library helpers.
        /// </summary>
        public static string DeleteCourseUrl(string courseId)
        {
            return DeleteCourse.Replace("{id}", courseId);
        }

        public static string GetCourseUrl(string courseId)
        {
            return GetCourse.Replace("{id}", courseId);
        }

        public static string DownloadCourseUrl(string courseId)
        {
            return DownloadOriginalCourse.Replace("{id}", courseId);
        }

        //
        // Cloud Routes

        public const string CloudPullFiles
            = "api/cloud/files/pull";

        public const string CloudPushFiles
            = "api/cloud/files/push";

        public const string CloudCommitFiles
            = "api/cloud/files/commit";

        public const string CloudUpdateLastActivity
            = "api/cloud/files/update-last-activity";

        public const string CloudPullCourses
            = "api/cloud/courses/pull";

        public const string CloudPushCourses
            = "api/cloud/courses/push";

        public const string CloudCommitCourses
            = "api/cloud/courses/commit";

        public const string CloudPullSingleCourse
            = "api/cloud/courses/{id}/pull";

        /// <summary>
        /// Only the single-course pull route carries the course id in its path; the bulk pull, push
        /// and commit routes take none.
        /// </summary>
        public static string CloudPullSingleCourseUrl(string courseId)
        {
            return CloudPullSingleCourse.Replace("{id}", courseId);
        }

        public const string CloudPullHandpans
            = "api/cloud/handpans/pull";

        public const string CloudPushHandpans
            = "api/cloud/handpans/push";

        //
        // SignalR

        public const string RenrozaHub 
            = "renrozaHub";
    }
}
