/*
 * Carries the password that confirms account deletion; validation requires it, and the error text
 * and display label come from the localized Errors resources.
 */
using Renroza.Core;
using Renroza.Core.Localization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renroza.Core
{
    public class DeleteAccountModel
    {
        [Required(
            ErrorMessageResourceType = typeof(Errors), 
            ErrorMessageResourceName = nameof(Errors.PasswordRequired))]
        [DataType(DataType.Password)]
        [Display(Name = nameof(Errors.Password), ResourceType = typeof(Errors))]
        public string? Password { get; set; }
    }
}
