namespace Renroza.Core
{
    public enum EmailStatus : byte
    {
        NeverConfirmed,
        /// <summary>
        /// Confirmed is the value set after the confirmation email is first clicked.
        /// </summary>
        Confirmed, // Updated to Confirmed when first click on email confirmation email
        NeedReconfirmation
    }
}
