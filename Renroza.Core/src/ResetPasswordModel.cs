using Renroza.Core.Localization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renroza.Core
{
    public class ResetPasswordModel
    {
        /// <summary>
        /// Only Token is validated here; the other fields carry no attributes.
        /// </summary>
        [Required]
        public string Token { get; set; }
        public string? Email { get; set; }
        public string? Password { get; set; }
        public string? ConfirmPassword { get; set; }
    }
}
