using Renroza.Core.API;

namespace Renroza.Services.User;

/// <summary>
/// Keeps the session (id, secret, refresh token) in the local key-value table, so a restart can
/// resume it. The access token is never stored.
/// </summary>
public class KeyValueSessionTokenStore(KeyValueStore keyValueStore) : ISessionDataStore
{
    public Task SaveAsync(UserSessionDto sessionData) =>
        keyValueStore.SaveAsync(KeyValueStore.Key_SessionData, sessionData, JsonContext.Default.UserSessionDto);

    public Task<UserSessionDto?> GetAsync() =>
        keyValueStore.GetAsync(KeyValueStore.Key_SessionData, JsonContext.Default.UserSessionDto);

    public Task DeleteAsync() => keyValueStore.DeleteAsync(KeyValueStore.Key_SessionData);
}
