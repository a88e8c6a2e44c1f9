using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renroza.Core.API
{
    public class LoginRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public DeviceModel Device { get; set; }
    }

    public class LoginResponse
    {
        public UserModel UserData { get; set; }

        public UserSessionDto UserSession { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// Email has not been confirmed and no temp login token is available
        /// </summary>
        public bool NeedsEmailConfirmation { get; set; }

        public bool TooManyConnections { get; set; }
    }

    public class UserSessionDto
    {
        public System.Guid SessionId { get; set; }

        /// <summary>
        /// Server's secret assigned to this session. The Client will always send this as part of the session token.
        /// </summary>
        public string Secret { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// What the client sends to refresh the session: id, secret and refresh token joined by
        /// dots (none of them holds a dot).
        /// </summary>
        public string GetSessionToken()
        {
            return $"{SessionId}.{Secret}.{RefreshToken}";
        }

        /// <summary>
        /// Carries only the session id and secret. The refresh token stays on the client.
        /// </summary>
        public LogoutDto GetLogoutDto()
        {
            return new LogoutDto()
            {
                SessionId = this.SessionId,
                Secret = this.Secret,
            };
        }
    }

    public class LogoutDto
    {
        public System.Guid SessionId { get; set; }

        /// <summary>
        /// Server's secret assigned to this session. The Client will always send this as part of the session token.
        /// </summary>
        public string Secret { get; set; }
    }

    public class RefreshSessionRequest
    {
        public string SessionToken { get; set; }

        public DeviceModel Device { get; set; }

        public bool RefreshTokenOnly { get; set; }
    }

    public class RefreshSessionResponse
    {
        public string AccessToken { get; set; }

        public UserModel UserData { get; set; }

        /// <summary>
        /// Used only when refresh token is utilized
        /// </summary>
        public UserSessionDto UserSession { get; set; }
    }

    public class BadRequestPayload
    {
        public List<string> Errors { get; set; } = new List<string>();

        /// <summary>
        /// Marks the parameterless constructor for System.Text.Json, so deserialising fills Errors
        /// from the payload and adds no entries.
        /// </summary>
        [JsonConstructor]
        public BadRequestPayload()
        {
        }

        public BadRequestPayload(string error)
        {
            Errors.Add(error);
        }

        /// <summary>
        /// Passing null throws from AddRange.
        /// </summary>
        public BadRequestPayload(List<string> errors)
        {
            Errors.AddRange(errors);
        }
    }

    public class BillingPortalOptions
    {
        public string Locale { get; set; }
    }

    public class CancelOrRenewSubscriptionResponse
    {
        public bool CancelsAtPeriodEnd { get; set; }
    }

    public class StartTrialResponse
    {
        public UserModel User { get; set; }
        public bool TrialStarted { get; set; }
        public string DenyReasonPhrase { get; set; }
    }

    public class UpgradeToPremiumRequest
    {
        public BillingPortalOptions PortalOptions { get; set; }

        public PremiumPlan SelectedPlan { get; set; }
    }
}
