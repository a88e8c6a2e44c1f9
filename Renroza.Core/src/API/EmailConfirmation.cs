/*
 * Body shapes for confirming an email by code, answered with a temporary token and the user.
 */
namespace Renroza.Core.API
{
    public class ConfirmEmailRequest
    {
        public string Email { get; set; }
        public string ConfirmationCode { get; set; }
    }

    public class ConfirmEmailResponse
    {
        public string TempToken { get; set; }
        public UserModel User { get; set; }
    }
}
