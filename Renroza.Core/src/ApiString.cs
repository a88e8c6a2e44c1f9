// define strings used in REST headers and passed with custom exceptions
namespace Renroza.Core
{
    /// <summary>
    /// These are const, so each value is copied into every assembly that compiles against it.
    /// Changing one means rebuilding every side that compares header names or values with it.
    /// </summary>
    public static class ApiString
    {
        public const string ErrorMessageSeparator = "|";
        public const string ShouldClientUpdate = "ShouldClientUpdate";
        public const string ShouldClientUpdateYES = "Yes";
        public const string ShouldClientUpdateNO = "No";
        public const string ClientVersion = "ClientVersion";
        public const string ClientCulture = "ClientCulture";
        public const string Unauthorized = "Unauthorized";
        public const string NeedPremium_Feature = "feature";
        public const string NeedPremium_TabLibrary = "tabLibrary";
        public const string NeedPremium_PersonalTablature = "personalTab";
    }
}
