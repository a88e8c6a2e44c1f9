// Stand-in for the online service's accounts and sessions: sign-up with server-side validation,
// email confirmation codes (printed to this console in place of an email), login (password or the
// one-time token given after a confirmation), access tokens that expire, refresh tokens that
// rotate, logout and deferred logout, forgot password, and the account changes the client makes
// (user data, email, username, password, deletion). Billing is not here: every account starts on
// the free plan, and only a test's own call (Accounts.SetPlan) changes a plan.

using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Renroza.Core;
using Renroza.Core.API;
using Renroza.Core.Localization;

namespace Renroza.ApiServer;

public class Account
{
    public required UserModel User { get; init; }
    public required byte[] PasswordSalt { get; set; }
    public required byte[] PasswordHash { get; set; }
    public string? EmailCode { get; set; }
    public DateTime EmailCodeExpiresUtc { get; set; }
    /// <summary>
    /// The end of the current plan (trial or subscription) has been announced.
    /// </summary>
    public bool PlanEndNotified { get; set; }
}

public class Session
{
    public Guid Id { get; init; }
    public required string UserId { get; init; }
    public required string Secret { get; init; }
    public required string RefreshToken { get; set; }
    public DateTime RefreshTokenExpiresUtc { get; set; }
    public string? AccessToken { get; set; }
    public DateTime AccessTokenExpiresUtc { get; set; }
    public DeviceModel? Device { get; set; }
}

/// <summary>
/// The accounts and sessions of the stand-in, for every route file: GetUser gives the user of a
/// request's Bearer token. SetPlan, SetRole, GetEmailCode and ExpireAccessTokens are for tests.
/// </summary>
public class Accounts(NotificationCenter notifications)
{
    public const int NewAccountTrialDays = 14;

    public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromMinutes(15);
    public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(30);
    public TimeSpan EmailCodeLifetime { get; set; } = TimeSpan.FromHours(1);

    private readonly object _lock = new();
    private readonly Dictionary<string, Account> _byId = new();
    private readonly Dictionary<Guid, Session> _sessions = new();
    private readonly Dictionary<string, Session> _byAccessToken = new();
    /// <summary>
    /// One-time login tokens given after an email confirmation: token -> (user id, expiry).
    /// </summary>
    private readonly ConcurrentDictionary<string, (string UserId, DateTime ExpiresUtc)> _tempTokens = new();

    #region For the route files

    /// <summary>
    /// The user whose unexpired access token the request carries, or null (answer 401).
    /// </summary>
    public UserModel? GetUser(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;

        var token = header["Bearer ".Length..].Trim();
        lock (_lock)
        {
            if (!_byAccessToken.TryGetValue(token, out var session) || session.AccessTokenExpiresUtc <= DateTime.UtcNow)
                return null;
            if (!_byId.TryGetValue(session.UserId, out var account))
                return null;

            CheckPlanEnd(account);
            return account.User;
        }
    }

    public UserModel? FindUser(string userId)
    {
        lock (_lock)
            return _byId.TryGetValue(userId, out var account) ? account.User : null;
    }

    public UserModel? FindUserByEmail(string email)
    {
        lock (_lock)
            return FindByEmail(email)?.User;
    }

    public List<UserModel> GetAdmins()
    {
        lock (_lock)
            return _byId.Values.Select(a => a.User).Where(u => u.Role == UserRole.Admin).ToList();
    }

    /// <summary>
    /// Premium access by the same rule as the client: a plan other than free that has not expired
    /// (lifetime access never expires).
    /// </summary>
    public static bool HasActivePlan(UserModel user)
    {
        if (user.CurrentPlan == PremiumPlan.FreeAccount)
            return false;
        return user.CurrentPlan == PremiumPlan.LifetimeAccess || user.ExpirationDate.ToUniversalTime() > DateTime.UtcNow;
    }

    #endregion

    #region For tests

    public void SetPlan(string email, PremiumPlan plan, DateTime expirationUtc)
    {
        lock (_lock)
        {
            var account = FindByEmail(email) ?? throw new KeyNotFoundException(email);
            account.User.CurrentPlan = plan;
            account.User.ExpirationDate = expirationUtc;
            account.PlanEndNotified = false;
        }
    }

    public void SetRole(string email, UserRole role)
    {
        lock (_lock)
            (FindByEmail(email) ?? throw new KeyNotFoundException(email)).User.Role = role;
    }

    /// <summary>
    /// The confirmation code last printed for the email (what the user reads in the mail).
    /// </summary>
    public string? GetEmailCode(string email)
    {
        lock (_lock)
            return FindByEmail(email)?.EmailCode;
    }

    /// <summary>
    /// Makes every access token of the user expire now (the refresh token stays valid).
    /// </summary>
    public void ExpireAccessTokens(string email)
    {
        lock (_lock)
        {
            var account = FindByEmail(email) ?? throw new KeyNotFoundException(email);
            foreach (var session in _sessions.Values.Where(s => s.UserId == account.User.Id))
                session.AccessTokenExpiresUtc = DateTime.UtcNow;
        }
    }

    public int CountSessions(string email)
    {
        lock (_lock)
        {
            var account = FindByEmail(email);
            return account is null ? 0 : _sessions.Values.Count(s => s.UserId == account.User.Id);
        }
    }

    #endregion

    #region Accounts

    public SignUpErrors? Validate(SignUpRequest request)
    {
        var errors = new SignUpErrors();

        var email = request.Email?.Trim() ?? "";
        if (email.Length == 0)
            errors.Errors[SignupField.Email] = Common.Field_FieldRequired;
        else if (!new EmailAddressCustomAttribute().IsValid(email))
            errors.Errors[SignupField.Email] = SignUpValidator.EmailError_Invalid(email);

        var username = request.Username?.Trim() ?? "";
        if (username.Length == 0)
            errors.Errors[SignupField.DisplayName] = Common.Field_FieldRequired;
        else if (username.Length < SignUpValidator.UsernameMinLength)
            errors.Errors[SignupField.DisplayName] = string.Format(Common.Field_MinLength, UserAccount.Username, SignUpValidator.UsernameMinLength);
        else if (username.Length > SignUpValidator.UsernameMaxLength)
            errors.Errors[SignupField.DisplayName] = string.Format(Common.Field_MaxLength, UserAccount.Username, SignUpValidator.UsernameMaxLength);

        var passwordError = SignUpValidator.GetError_Password(request.Password, checkLength: true);
        if (passwordError is not null)
            errors.Errors[SignupField.Password] = passwordError;

        lock (_lock)
        {
            if (!errors.Errors.ContainsKey(SignupField.Email) && FindByEmail(email) is not null)
                errors.Errors[SignupField.Email] = SignUpValidator.EmailError_Duplicate(email);
            if (!errors.Errors.ContainsKey(SignupField.DisplayName) && FindByUsername(username) is not null)
                errors.Errors[SignupField.DisplayName] = SignUpValidator.UsernameError_Duplicate(username);
        }

        return errors.Errors.Count == 0 ? null : errors;
    }

    public UserModel Create(SignUpRequest request)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        var account = new Account
        {
            User = new UserModel
            {
                Id = Guid.NewGuid().ToString(),
                Email = request.Email.Trim(),
                Username = request.Username.Trim(),
                EmailStatus = EmailStatus.NeverConfirmed,
                Role = UserRole.User,
                CurrentPlan = PremiumPlan.FreeAccount,
                ExpirationDate = DateTime.UtcNow,
                TrialDays = NewAccountTrialDays,
                Discriminator = NewToken(8)
            },
            PasswordSalt = salt,
            PasswordHash = Hash(request.Password, salt)
        };

        lock (_lock)
        {
            _byId[account.User.Id] = account;
            NewEmailCode(account);
        }

        notifications.Raise(account.User.Id, ENotificationType.User_TrialAvailable, new { account.User.TrialDays });
        return account.User;
    }

    public UserModel? CheckPassword(string email, string password)
    {
        lock (_lock)
        {
            var account = FindByEmail(email ?? "");
            if (account is null || password is null)
                return null;
            return CryptographicOperations.FixedTimeEquals(Hash(password, account.PasswordSalt), account.PasswordHash) ? account.User : null;
        }
    }

    /// <summary>
    /// A new code for an account whose email is not confirmed; false for an unknown or confirmed
    /// email.
    /// </summary>
    public bool SendEmailCode(string email)
    {
        lock (_lock)
        {
            var account = FindByEmail(email ?? "");
            if (account is null || account.User.EmailStatus == EmailStatus.Confirmed)
                return false;
            NewEmailCode(account);
            return true;
        }
    }

    /// <summary>
    /// Confirms the email when the code matches and has not expired; gives the one-time login token.
    /// </summary>
    public (UserModel User, string TempToken)? ConfirmEmail(string email, string code)
    {
        lock (_lock)
        {
            var account = FindByEmail(email ?? "");
            if (account?.EmailCode is null || account.EmailCodeExpiresUtc <= DateTime.UtcNow ||
                !string.Equals(account.EmailCode, code?.Trim(), StringComparison.Ordinal))
                return null;

            account.EmailCode = null;
            account.User.EmailStatus = EmailStatus.Confirmed;

            var tempToken = NewToken(32);
            _tempTokens[tempToken] = (account.User.Id, DateTime.UtcNow.AddMinutes(5));
            return (account.User, tempToken);
        }
    }

    public UserModel? UseTempToken(string token)
    {
        if (token is null || !_tempTokens.TryRemove(token, out var entry) || entry.ExpiresUtc <= DateTime.UtcNow)
            return null;
        return FindUser(entry.UserId);
    }

    /// <summary>
    /// Changes the email; the new address needs a new confirmation. An error message, or null.
    /// </summary>
    public string? UpdateEmail(string userId, string email)
    {
        email = email?.Trim() ?? "";
        if (!new EmailAddressCustomAttribute().IsValid(email) || email.Length == 0)
            return SignUpValidator.EmailError_Invalid(email);

        lock (_lock)
        {
            var account = _byId[userId];
            var other = FindByEmail(email);
            if (other is not null && other != account)
                return SignUpValidator.EmailError_Duplicate(email);

            if (!string.Equals(account.User.Email, email, StringComparison.OrdinalIgnoreCase))
            {
                account.User.Email = email;
                account.User.EmailStatus = EmailStatus.NeedReconfirmation;
                NewEmailCode(account);
            }
            return null;
        }
    }

    public string? UpdateUsername(string userId, string username)
    {
        username = username?.Trim() ?? "";
        if (username.Length == 0)
            return Common.Field_FieldRequired;
        if (username.Length < SignUpValidator.UsernameMinLength)
            return string.Format(Common.Field_MinLength, UserAccount.Username, SignUpValidator.UsernameMinLength);
        if (username.Length > SignUpValidator.UsernameMaxLength)
            return string.Format(Common.Field_MaxLength, UserAccount.Username, SignUpValidator.UsernameMaxLength);

        lock (_lock)
        {
            var account = _byId[userId];
            var other = FindByUsername(username);
            if (other is not null && other != account)
                return SignUpValidator.UsernameError_Duplicate(username);

            account.User.Username = username;
            return null;
        }
    }

    public string? UpdatePassword(string userId, ChangePasswordModel model)
    {
        lock (_lock)
        {
            var account = _byId[userId];
            if (model.CurrentPassword is null ||
                !CryptographicOperations.FixedTimeEquals(Hash(model.CurrentPassword, account.PasswordSalt), account.PasswordHash))
                return SignUpValidator.PasswordError_CurrentPwdInvalid();

            var error = SignUpValidator.GetError_Password(model.NewPassword, checkLength: true);
            if (error is not null)
                return error;

            account.PasswordSalt = RandomNumberGenerator.GetBytes(16);
            account.PasswordHash = Hash(model.NewPassword!, account.PasswordSalt);
            return null;
        }
    }

    /// <summary>
    /// Deletes the account and its sessions when the password matches.
    /// </summary>
    public bool Delete(string userId, string password)
    {
        lock (_lock)
        {
            var account = _byId[userId];
            if (password is null || !CryptographicOperations.FixedTimeEquals(Hash(password, account.PasswordSalt), account.PasswordHash))
                return false;

            foreach (var session in _sessions.Values.Where(s => s.UserId == userId).ToList())
                RemoveSession(session);
            _byId.Remove(userId);
            return true;
        }
    }

    #endregion

    #region Sessions

    public LoginResponse OpenSession(UserModel user, DeviceModel? device)
    {
        lock (_lock)
        {
            var session = new Session
            {
                Id = Guid.NewGuid(),
                UserId = user.Id,
                Secret = NewToken(32),
                RefreshToken = NewToken(32),
                RefreshTokenExpiresUtc = DateTime.UtcNow + RefreshTokenLifetime,
                Device = device
            };
            _sessions[session.Id] = session;
            NewAccessToken(session);

            return new LoginResponse
            {
                UserData = user,
                AccessToken = session.AccessToken!,
                UserSession = ToDto(session)
            };
        }
    }

    /// <summary>
    /// A new access token and a new refresh token for a valid session token
    /// ("id.secret.refreshToken"); null when the session is unknown, ended or expired.
    /// </summary>
    public RefreshSessionResponse? Refresh(string sessionToken)
    {
        var parts = (sessionToken ?? "").Split('.');
        if (parts.Length != 3 || !Guid.TryParse(parts[0], out var id))
            return null;

        lock (_lock)
        {
            if (!_sessions.TryGetValue(id, out var session) ||
                !FixedEquals(session.Secret, parts[1]) ||
                !FixedEquals(session.RefreshToken, parts[2]) ||
                session.RefreshTokenExpiresUtc <= DateTime.UtcNow ||
                !_byId.TryGetValue(session.UserId, out var account))
                return null;

            session.RefreshToken = NewToken(32);
            session.RefreshTokenExpiresUtc = DateTime.UtcNow + RefreshTokenLifetime;
            NewAccessToken(session);
            CheckPlanEnd(account);

            return new RefreshSessionResponse
            {
                AccessToken = session.AccessToken!,
                UserData = account.User,
                UserSession = ToDto(session)
            };
        }
    }

    /// <summary>
    /// Ends the session named by id and secret. With an access token (logout), the token must be
    /// the session's own and unexpired. Null when ended; otherwise the status to answer.
    /// </summary>
    public int? EndSession(LogoutDto logout, string? accessToken)
    {
        lock (_lock)
        {
            if (!_sessions.TryGetValue(logout.SessionId, out var session) || !FixedEquals(session.Secret, logout.Secret ?? ""))
                return StatusCodes.Status404NotFound;

            if (accessToken is not null &&
                (session.AccessToken != accessToken || session.AccessTokenExpiresUtc <= DateTime.UtcNow))
                return StatusCodes.Status401Unauthorized;

            RemoveSession(session);
            return null;
        }
    }

    private void NewAccessToken(Session session)
    {
        if (session.AccessToken is not null)
            _byAccessToken.Remove(session.AccessToken);

        session.AccessToken = NewToken(32);
        session.AccessTokenExpiresUtc = DateTime.UtcNow + AccessTokenLifetime;
        _byAccessToken[session.AccessToken] = session;
    }

    private void RemoveSession(Session session)
    {
        _sessions.Remove(session.Id);
        if (session.AccessToken is not null)
            _byAccessToken.Remove(session.AccessToken);
    }

    private static UserSessionDto ToDto(Session session) => new()
    {
        SessionId = session.Id,
        Secret = session.Secret,
        RefreshToken = session.RefreshToken
    };

    #endregion

    #region Helpers

    /// <summary>
    /// A plan past its expiration falls back to the free plan, and the user is told once (trial
    /// ended or subscription ended). Runs under the lock.
    /// </summary>
    private void CheckPlanEnd(Account account)
    {
        var user = account.User;
        if (user.CurrentPlan == PremiumPlan.FreeAccount || user.CurrentPlan == PremiumPlan.LifetimeAccess ||
            user.ExpirationDate.ToUniversalTime() > DateTime.UtcNow || account.PlanEndNotified)
            return;

        account.PlanEndNotified = true;
        if (user.CurrentPlan == PremiumPlan.TrialPeriod)
        {
            user.TrialDays = 0;
            notifications.Raise(user.Id, ENotificationType.User_TrialEnded, new { });
        }
        else
        {
            notifications.Raise(user.Id, ENotificationType.User_SubscriptionEnded, new { Plan = user.CurrentPlan });
        }
        user.CurrentPlan = PremiumPlan.FreeAccount;
    }

    private void NewEmailCode(Account account)
    {
        account.EmailCode = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        account.EmailCodeExpiresUtc = DateTime.UtcNow + EmailCodeLifetime;
        Console.WriteLine($"[ApiServer] Email confirmation code for {account.User.Email}: {account.EmailCode}");
    }

    private Account? FindByEmail(string email) =>
        _byId.Values.FirstOrDefault(a => string.Equals(a.User.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

    private Account? FindByUsername(string username) =>
        _byId.Values.FirstOrDefault(a => string.Equals(a.User.Username, username, StringComparison.OrdinalIgnoreCase));

    private static byte[] Hash(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10_000, HashAlgorithmName.SHA256, 32);

    private static bool FixedEquals(string a, string b) =>
        CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(a), Encoding.UTF8.GetBytes(b));

    /// <summary>
    /// Random URL-safe text without dots (the session token joins its parts with dots).
    /// </summary>
    private static string NewToken(int bytes) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    #endregion
}

public static class AuthRoutes
{
    public static void MapAuth(this WebApplication app)
    {
        var accounts = app.Services.GetRequiredService<Accounts>();

        // Sign-up: field errors come back as SignUpErrors; a new account gets a confirmation code.
        app.MapPost(ApiRoutes.CreateAccount, (SignUpRequest request) =>
        {
            var errors = accounts.Validate(request);
            if (errors is not null)
                return Results.BadRequest(errors);

            var user = accounts.Create(request);
            return Results.Ok(new SignUpResponse { Email = user.Email });
        });

        app.MapPost(ApiRoutes.SendEmailVerificationCode, ([FromBody] string email) =>
        {
            if (!accounts.SendEmailCode(email))
                return Results.BadRequest(new BadRequestPayload(UserAccount.ConfirmEmail_Error_NothingToConfirm));
            return Results.NoContent();
        });

        app.MapPost(ApiRoutes.ConfirmEmail, (ConfirmEmailRequest request) =>
        {
            var confirmed = accounts.ConfirmEmail(request.Email, request.ConfirmationCode);
            if (confirmed is null)
                return Results.BadRequest(new BadRequestPayload(UserAccount.ConfirmEmail_Error_InvalidCode));

            return Results.Ok(new ConfirmEmailResponse { User = confirmed.Value.User, TempToken = confirmed.Value.TempToken });
        });

        // A wrong email or password is a 400 (a 401 would make the client try a token refresh).
        app.MapPost(ApiRoutes.Login, (LoginRequest request) =>
        {
            var user = accounts.CheckPassword(request.Email, request.Password);
            if (user is null)
                return Results.BadRequest(new BadRequestPayload(UserAccount.Login_Error_InvalidCredentials));

            return Results.Ok(accounts.OpenSession(user, request.Device));
        });

        app.MapPost(ApiRoutes.LoginWithToken, ([FromBody] string token) =>
        {
            var user = accounts.UseTempToken(token);
            if (user is null)
                return Results.BadRequest(new BadRequestPayload(UserAccount.Login_Error_InvalidToken));

            return Results.Ok(accounts.OpenSession(user, null));
        });

        app.MapPost(ApiRoutes.RefreshSession, (RefreshSessionRequest request) =>
        {
            var response = accounts.Refresh(request.SessionToken);
            return response is null ? Results.Unauthorized() : Results.Ok(response);
        });

        app.MapPost(ApiRoutes.Logout, (HttpContext context, LogoutDto logout) =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header["Bearer ".Length..].Trim() : "";
            var status = accounts.EndSession(logout, token);
            return status is null ? Results.NoContent() : Results.StatusCode(status.Value);
        });

        // For a session whose access token is no longer accepted: the secret is enough.
        app.MapPost(ApiRoutes.Logout_Unauthorized, (LogoutDto logout) =>
        {
            var status = accounts.EndSession(logout, null);
            return status is null ? Results.NoContent() : Results.StatusCode(status.Value);
        });

        // The reset link would go by email; the stand-in prints it.
        app.MapPost(ApiRoutes.ForgotPassword, ([FromBody] string email) =>
        {
            if (string.IsNullOrWhiteSpace(email) || !new EmailAddressCustomAttribute().IsValid(email.Trim()))
                return Results.BadRequest(new BadRequestPayload(SignUpValidator.EmailError_Invalid(email ?? "")));

            if (accounts.FindUserByEmail(email) is not null)
                Console.WriteLine($"[ApiServer] Password reset requested for {email.Trim()}: reset token {Guid.NewGuid():N}");
            return Results.NoContent();
        });

        // Account data and changes.
        app.MapGet(ApiRoutes.RefreshData, (HttpContext context) =>
        {
            var user = accounts.GetUser(context);
            return user is null ? Results.Unauthorized() : Results.Ok(user);
        });

        app.MapPost(ApiRoutes.UpdateEmail, (HttpContext context, [FromBody] string email) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            var error = accounts.UpdateEmail(user.Id, email);
            return error is null ? Results.Ok(user) : Results.BadRequest(new BadRequestPayload(error));
        });

        app.MapPost(ApiRoutes.UpdateUsername, (HttpContext context, [FromBody] string username) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            var error = accounts.UpdateUsername(user.Id, username);
            return error is null ? Results.Ok(user) : Results.BadRequest(new BadRequestPayload(error));
        });

        app.MapPost(ApiRoutes.UpdatePassword, (HttpContext context, ChangePasswordModel model) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            var error = accounts.UpdatePassword(user.Id, model);
            return error is null ? Results.NoContent() : Results.BadRequest(new BadRequestPayload(error));
        });

        app.MapPost(ApiRoutes.DeleteAccount, (HttpContext context, [FromBody] string password) =>
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();

            return accounts.Delete(user.Id, password)
                ? Results.NoContent()
                : Results.BadRequest(new BadRequestPayload(SignUpValidator.PasswordError_CurrentPwdInvalid()));
        });
    }
}
