namespace Renroza.Core;

using System.Reflection;
using System.Text;
using System.Text.Json.Serialization;

/// <summary>
/// Contains all needed information for a user
/// </summary>
public class UserModel
{
    /// <summary>
    /// The database Id
    /// </summary>
    [SignedInformation]
    public string Id { get; set; }
    
    /// <summary>
    /// User email
    /// </summary>
    [SignedInformation]
    public string Email { get; set; }
    
    /// <summary>
    /// The email status of the user
    /// </summary>
    [SignedInformation]
    public EmailStatus EmailStatus { get; set; }
    
    /// <summary>
    /// Admin or user
    /// </summary>
    [SignedInformation]
    public UserRole Role { get; set; }
    
    /// <summary>
    /// Monthly or yearly plan
    /// </summary>
    [SignedInformation]
    public PremiumPlan CurrentPlan { get; set; }
    
    /// <summary>
    /// The expiration date, only used for premium 
    /// </summary>
    [SignedInformation]
    public DateTime ExpirationDate { get; set; }
    
    /// <summary>
    /// Only the number of trial day
    /// </summary>
    public int TrialDays { get; set; }
    
    /// <summary>
    /// The username
    /// </summary>
    public string Username { get; set; }
    
    /// <summary>
    /// If the user subscription should be renewed automatically
    /// </summary>
    public bool IsAutoRenewed { get; set; }
    
    /// <summary>
    /// Subscription amount only for premium
    /// </summary>
    public int SubscriptionAmount { get; set; }
    
    /// <summary>
    /// A random string to make UserModel unique
    /// </summary>
    public string Discriminator { get; set; }

    /// <summary>
    /// Made over the bytes from GetBytes; changing any signed field or how it is formatted stops it
    /// matching.
    /// </summary>
    public string Signature { get; set; }
    
    /// <summary>
    /// Constructor used only by JsonReader, isn't used for UserManager login
    /// </summary>
    public UserModel()
    {
        
    }
    
    /// <summary>
    /// A list of course example course_shor_tone,course_intermediary,
    /// </summary>
    [SignedInformation]
    public string CourseTokensString { get; set; } = string.Empty;
    
    /// <summary>
    /// The list of token splited by comma
    /// </summary>
    [JsonIgnore]
    public List<string> CourseTokens = new();

    /// <summary>
    /// Not serialized, since it is derived from EmailStatus.
    /// </summary>
    [JsonIgnore] 
    public bool EmailConfirmed => EmailStatus == EmailStatus.Confirmed;

    public bool HasLifetimeAccess()
    {
        return CurrentPlan == PremiumPlan.LifetimeAccess;
    }

    /// <summary>
    /// Must be called after deserializing, since CourseTokens is not serialized; an empty string
    /// gives an empty list.
    /// </summary>
    public void SetCourseTokens()
    {
        if (string.IsNullOrEmpty(CourseTokensString))
        {
            CourseTokens = new List<string>();
            return;
        }

        // Tokens are kept as written: no trimming, and a trailing comma adds an empty token.
        CourseTokens = CourseTokensString.Split(',').ToList();
    }

    /// <summary>
    /// Concat the property with co 'SignedInformation' attribute with a comma separator and return them as a byte array
    /// </summary>
    public byte[] GetBytes()
    {
        // Sorting by name keeps the byte order the same whatever order reflection returns, so
        // signatures stay comparable.
        var properties = GetType().GetProperties().OrderBy(p => p.Name);
        var values = new List<string>();
        foreach (var property in properties)
        {
            // Only properties marked SignedInformation go into the signed bytes; CourseTokens is a
            // field and is never included.
            var attributes = property.CustomAttributes.Any(x => x.AttributeType == typeof(SignedInformationAttribute));
            if (attributes)
            {
                var value = property.GetValue(this);
                if (property.PropertyType == typeof(DateTime))
                {
                    // DateTime is a value type, so this branch never runs in practice.
                    if (value == null)
                    {
                        values.Add("");
                    }
                    else
                    {
                        // ToBinary keeps the DateTime kind as well as the ticks, so the same
                        // instant with another kind gives other bytes.
                        var time = ((DateTime)value).ToBinary();
                        values.Add(time.ToString());
                    }
                }
                else
                {
                    // Null values become empty, so null and "" sign the same.
                    values.Add(value?.ToString() ?? "");
                }
            }
        }

        var str = string.Join(",", values);
        return Encoding.UTF8.GetBytes(str);
    }
}

/// <summary>
/// This is used in conjunction with 'GetBytes' to generate the signature
/// </summary>
public class SignedInformationAttribute : Attribute
{
}
