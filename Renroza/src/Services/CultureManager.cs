/*
 * Keeps one culture for the whole app. SetCurrentCulture stores it, passes it to
 * CultureManager_Core and sets it as the Culture of each listed app and core resource class, so
 * later string lookups follow it.
 */
using System.Globalization;
using Renroza.Core;
using AppResources = Renroza.Localization;
using CoreResources = Renroza.Core.Localization;

namespace Renroza.Services;

/// <summary>
/// Applies the language of the application: every resource class and the core's formatting use
/// the culture set here.
/// </summary>
public class CultureManager
{
    public static CultureManager Instance { get; } = new();

    /// <summary>
    /// Holds the core's default until SetCurrentCulture is first called; the system culture is
    /// never read here.
    /// </summary>
    public CultureInfo CurrentCulture { get; private set; } = CultureManager_Core.DefaultCulture;

    public void SetCurrentCulture(CultureInfo culture)
    {
        CurrentCulture = culture;
        CultureManager_Core.CurrentCulture = culture;

        // A resource class missing from this list keeps looking up strings in its previous
        // culture.
        AppResources.Editor.Culture = culture;
        AppResources.Shared.Culture = culture;
        AppResources.MyTabs.Culture = culture;
        AppResources.Handpan.Culture = culture;
        AppResources.Dialog.Culture = culture;
        AppResources.Link.Culture = culture;

        CoreResources.Common.Culture = culture;
        CoreResources.UserAccount.Culture = culture;
        CoreResources.Pricing.Culture = culture;
        CoreResources.Notifications.Culture = culture;
        CoreResources.Library.Culture = culture;
        CoreResources.Music.Culture = culture;
        CoreResources.Errors.Culture = culture;
        CoreResources.ApiErrors.Culture = culture;
        CoreResources.WhatsNew.Culture = culture;
    }
}
