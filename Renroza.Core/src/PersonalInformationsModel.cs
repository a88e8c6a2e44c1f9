/*
 * Binds an account form that edits email and password, with data-annotation rules whose messages
 * come from Errors, plus flags tracking which section is open and what has changed.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renroza.Core
{
    public class PersonalInformationsModel
    {
        [Required(
            ErrorMessageResourceType = typeof(Errors),
            ErrorMessageResourceName = nameof(Errors.EmailRequired))]
        [MaxLength(256)]
        public string Email { get; set; }

        [DataType(DataType.Password)]
        [MaxLength(256)]
        [Display(Name = nameof(Errors.CurrentPassword), ResourceType = typeof(Errors))]
        public string CurrentPassword { get; set; }

        /// <summary>
        /// The value must contain at least one digit and one uppercase letter, in either order. For
        /// example, abcdef1G passes while abcdefgh1 fails. MinLength 8 and MaxLength 256 bound the
        /// length, and an empty value is left to the other rules.
        /// </summary>
        [RegularExpression(@".*\d.*[A-Z].*|.*[A-Z].*\d.*",
            ErrorMessageResourceType = typeof(Errors),
            ErrorMessageResourceName = nameof(Errors.PasswordRegex))]
        [MinLength(8,
            ErrorMessageResourceType = typeof(Errors),
            ErrorMessageResourceName = nameof(Errors.PasswordLength))]
        [DataType(DataType.Password)]
        [MaxLength(256)]
        [Display(Name = nameof(Errors.NewPassword), ResourceType = typeof(Errors))]
        public string NewPassword { get; set; }

        /// <summary>
        /// Compare fails unless this value equals NewPassword exactly, so a mismatch is reported on
        /// this field.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = nameof(Errors.ConfirmPassword), ResourceType = typeof(Errors))]
        [Compare(nameof(NewPassword),
            ErrorMessageResourceType = typeof(Errors),
            ErrorMessageResourceName = nameof(Errors.PasswordsMismatch))]
        [MaxLength(256)]
        public string ConfirmNewPassword { get; set; }

        public bool EmailEditing { get; set; }
        public bool PasswordEditing { get; set; }
        /// <summary>
        /// True while either the email or the password section is open for editing.
        /// </summary>
        public bool IsInEditMode => EmailEditing || PasswordEditing;
        public bool EmailChanged { get; set; }
        public bool PasswordChanged { get; set; }

        // Used for display only, should not used in model update/validation
        public string? EmailStoredValue { get; set; }
        public bool EmailConfirmed { get; set; }
    }
}
