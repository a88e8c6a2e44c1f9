namespace Renroza.Core;

/// <summary>
/// User permission levels for tablature editing.
/// </summary>
public enum TablatureWritePermission
{
    /// <summary>
    /// User cannot edit any tablature.
    /// </summary>
    CanNeverEdit = 0,

    /// <summary>
    /// User can only edit if they have premium status, and can only edit their own tablatures.
    /// </summary>
    CanEditIfPremium = 1,

    /// <summary>
    /// Administrator privileges - can edit any tablature. Higher permissions.
    /// </summary>
    CanAlwaysEdit = 2,

    /// <summary>
    /// Anyone can edit the content; changing the structure needs premium.
    /// </summary>
    FreeEdit = 3,
    
    /// <summary>
    /// Special permission level. Super permissions.
    /// </summary>
    Special_MMM = 20
}
