/*
 * Keeps a per-user list of dismissed banner keys in a JSON file and re-reads that file on every
 * check or dismissal. DismissAsync reads the list, adds the key and rewrites the whole file; read
 * or write errors are reported, and a failed read counts as an empty list.
 */
using System.Text.Json;

namespace Renroza.Services;

public class DismissService
{
    private readonly UserManager _userManager;
    /// <summary>
    /// Recomputed on each access, so a change of user switches to that user's file.
    /// </summary>
    private string _path => Paths.DismissFile(_userManager.UserId);

    public DismissService(UserManager userManager)
    {
        _userManager = userManager;
    }
    

    public async Task<bool> IsDissmissedAsync(string key)
    {
        // A null or empty key never counts as dismissed.
        if(string.IsNullOrEmpty(key)) 
            return false;

        var res = await GetDataAsync();
        return res.DismissedBanners.Contains(key);
    }

    public async Task DismissAsync(string key)
    {
        try
        {
            var res = await GetDataAsync();
            // The list allows duplicates, so dismissing the same key twice stores it twice.
            res.DismissedBanners.Add(key);

            var json = JsonSerializer.Serialize(res, JsonContext.Default.DismissedData);
            await File.WriteAllTextAsync(_path, json);
        }
        catch (Exception e)
        {
            e.Report();
        }
    }

    private async Task<DismissedData> GetDataAsync()
    {
        try
        {
            var path = _path;
            if (File.Exists(path))
            {
                var json = await File.ReadAllTextAsync(path);
                // A JSON null yields an empty list instead of null.
                return JsonSerializer.Deserialize(json, JsonContext.Default.DismissedData) ?? new DismissedData();
            }
        }
        catch (Exception e)
        {
            e.Report();
        }

        return new DismissedData();
    }

}

public class DismissedData
{
    public List<string> DismissedBanners { get; set; } = new();
}
