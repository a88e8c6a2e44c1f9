/*
 * Holds a current and new password pair, without validation attributes.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Renroza.Core
{
    public class ChangePasswordModel
    {
        public string? CurrentPassword { get; set; }
        public string? NewPassword { get; set; }
    }
}
