/*
 * Checks email text against a fixed pattern (exactly one @, no whitespace, ending in a dot and two
 * or more letters) and fails with ApiErrors.InvalidEmail; empty values pass, as with any
 * RegularExpressionAttribute.
 */
using Renroza.Core.Localization;
using System.ComponentModel.DataAnnotations;

namespace Renroza.Core
{
    [AttributeUsage(
        AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter,
        AllowMultiple = false)]
    public class EmailAddressCustomAttribute : RegularExpressionAttribute
    {
        public EmailAddressCustomAttribute(string pattern = null)
            : base(@"^[^@\s]+@[^@\s]+\.[a-zA-Z]{2,}$")
        {
            ErrorMessage = ApiErrors.InvalidEmail;
        }
    }
}
