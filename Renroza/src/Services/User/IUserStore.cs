/*
 * Saves, reads and deletes one stored user; reading may return null.
 */
using System.Text.Json;
using Renroza.Core;
using Renroza.Services.DAL;

namespace Renroza.Services.User;

public interface IUserStore
{
    Task SaveAsync(UserModel user);
    Task<UserModel?> GetAsync();
    Task DeleteAsync();
}
