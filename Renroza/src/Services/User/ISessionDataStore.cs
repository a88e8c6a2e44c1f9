/*
 * Contract to save, read and delete the stored user session; reading may return null.
 */
using System.Text.Json;
using Renroza.Core.API;
using Renroza.Services.DAL;

namespace Renroza.Services.User;

public interface ISessionDataStore
{
    Task SaveAsync(UserSessionDto sessionData);
    Task<UserSessionDto?> GetAsync();
    Task DeleteAsync();
}
