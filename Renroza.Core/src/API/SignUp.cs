/*
 * Sign-up request and response shapes, plus SignUpValidator, which turns field input into
 * localized error text from resource strings. Each GetError method returns null when the value
 * passes and a ready-to-show message otherwise, so callers test for null rather than for a flag.
 * SignUpErrors holds at most one message per SignupField, because a dictionary key can appear only
 * once.
 */
using Renroza.Core.Localization;

namespace Renroza.Core.API
{
    public class SignUpRequest
    {
        public string Email { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class SignUpResponse
    {
        // Users Email registered and submitted before confirmation
        public string Email { get; set; }
    }

    public class SignUpErrors
    {
        public System.Collections.Generic.Dictionary<SignupField, string> Errors { get; set; } = new System.Collections.Generic.Dictionary<SignupField, string>();
    }


    public static class SignUpValidator
    {
        public const int PasswordMinLength = 8;
        public const int PasswordMaxLength = 32;

        public const int UsernameMinLength = 2;
        public const int UsernameMaxLength = 64;

        /// <summary>
        /// These three flags are constants set to false, and GetError_Password checks only presence
        /// and length, never digits, special characters or case.
        /// </summary>
        public const bool PasswordRequiresDigit = false;
        public const bool PasswordRequiresSpecialChar = false;
        public const bool PasswordRequiresUppercase = false;
        /// <summary>
        /// Expression-bodied, so the requirement text is formatted again on every read, with the
        /// minimum length filled in (8 here).
        /// </summary>
        public static string PasswordReq_Length => string.Format(UserAccount.PasswordRequirements_Characters, PasswordMinLength);
        public static string PasswordReq_Digit => UserAccount.PasswordRequirements_1Digit;
        public static string PasswordReq_Uppercase => UserAccount.PasswordRequirements_1Uppercase;

        public static string PasswordError_TooShort()
        {
            return string.Format(Common.Field_MinLength, UserAccount.Password, PasswordMinLength);
        }

        public static string PasswordError_Uppercase()
        {
            return UserAccount.Message_Error_PasswordRequiresUpper;
        }

        public static string PasswordError_Digit()
        {
            return UserAccount.Message_Error_PasswordRequiresDigit;
        }

        public static string PasswordError_CurrentPwdInvalid()
        {
            return UserAccount.Message_Error_CurrentPasswordInvalid;
        }

        public static string EmailError_Invalid(string email)
        {
            return string.Format(UserAccount.Message_Error_InvalidEmail, email);
        }

        public static string EmailError_Duplicate(string email)
        {
            return string.Format(UserAccount.Message_Error_DuplicateEmail, email);
        }

        public static string UsernameError_Duplicate(string userName)
        {
            return string.Format(UserAccount.Message_Error_DuplicateUserName, userName);
        }

        /// <summary>
        /// With checkLength true, a 7-character password gets the too-short message and a
        /// 33-character one the too-long message. Lengths 8 to 32 return null. With checkLength
        /// false, any non-blank value returns null.
        /// </summary>
        public static string GetError_Password(string password, bool checkLength)
        {
            // Null, empty and whitespace-only input all give the required-field message before any
            // length check runs.
            if (string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(password))
                return Common.Field_FieldRequired;

            if (checkLength)
            {
                if (password.Length < PasswordMinLength)
                    return PasswordError_TooShort();
                if (password.Length > PasswordMaxLength)
                    return string.Format(Common.Field_MaxLength, UserAccount.Password, PasswordMaxLength);
            }
            return null;
        }

        /// <summary>
        /// The blank check runs first, so an all-space confirmation reports the field as required
        /// rather than as a mismatch. The comparison is ordinal and case-sensitive: "Abc" against
        /// "abc" is a mismatch.
        /// </summary>
        public static string GetError_ConfirmPassword(string confirmPassword, string password)
        {
            if (string.IsNullOrEmpty(confirmPassword) || string.IsNullOrWhiteSpace(confirmPassword))
                return Common.Field_FieldRequired;

            if (confirmPassword != password)
                return UserAccount.Message_Error_PasswordMismatch;

            return null;
        }
    }
}
