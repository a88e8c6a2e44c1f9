/*
 * Result of a checkout request: either a session URL to redirect to, or an updated user.
 */
using System.Text.Json.Serialization;

namespace Renroza.Core;

public class CheckoutResponse
{
    public string CheckoutSessionUrl { get; set; }
    public bool RedirectToCheckoutPage { get; set; }
    public UserModel UpdatedUser { get; set; }

    /// <summary>
    /// JSON deserialization uses this empty constructor, so RedirectToCheckoutPage stays false
    /// unless the payload sets it.
    /// </summary>
    [JsonConstructor]
    public CheckoutResponse()
    {
        
    }
    
    /// <summary>
    /// Building from a URL always sets RedirectToCheckoutPage and leaves UpdatedUser null.
    /// </summary>
    public CheckoutResponse(string url)
    {
        CheckoutSessionUrl = url;
        RedirectToCheckoutPage = true;
    }
}
