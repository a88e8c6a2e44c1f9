using Renroza.Core;

namespace Renroza.Services.User;

/// <summary>
/// Keeps the last known user in the local key-value table, so the app can start offline.
/// </summary>
public class KeyValueUserStore(KeyValueStore keyValueStore) : IUserStore
{
    public Task SaveAsync(UserModel user) =>
        keyValueStore.SaveAsync(KeyValueStore.Key_User, user, JsonContext.Default.UserModel);

    public async Task<UserModel?> GetAsync()
    {
        var user = await keyValueStore.GetAsync(KeyValueStore.Key_User, JsonContext.Default.UserModel);
        // The course tokens are not serialized: they are rebuilt from their string.
        user?.SetCourseTokens();
        return user;
    }

    public Task DeleteAsync() => keyValueStore.DeleteAsync(KeyValueStore.Key_User);
}
