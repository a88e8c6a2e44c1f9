using Microsoft.EntityFrameworkCore;
using Renroza.Services;
using Renroza.Services.DAL;

namespace Renroza.Tests;

// Needs the app referenced. Each test works in its own temporary data folder (Paths.AppDataFolder
// is process-wide, and the tests of one class run one after another).
public class FoundationTests : TestBase
{
    [Fact]
    public async Task DatabaseUpdater_CreatesDatabase_AndSavedFileReadsBack()
    {
        await new DatabaseUpdater().UpdateAsync();
        Assert.True(File.Exists(Paths.LocalDB));

        var file = ClientUserFile.New("My tablature", null, "user-1");
        await LocalDBContext.QueueAsync(async db =>
        {
            db.Files.Add(file);
            await db.SaveChangesAsync();
        });

        var read = await LocalDBContext.ReadAsync(db => db.Files.FirstOrDefaultAsync(f => f.Id == file.Id));
        Assert.NotNull(read);
        Assert.Equal("My tablature", read.Name);
        Assert.Equal("user-1", read.UserId);
        Assert.Null(read.FolderId);
    }

    [Fact]
    public async Task ApplicationSettings_SavedAndLoaded_KeepChangedValue()
    {
        var settings = new ApplicationSettings();
        settings.Set(s => s.MetronomeVolume, 42);

        var loaded = new ApplicationSettings();
        await loaded.LoadSettingsAsync();
        Assert.Equal(42, loaded.Get(s => s.MetronomeVolume));
    }

    [Fact]
    public async Task KeyValueStore_KeepsValue_AcrossNewInstance()
    {
        await new DatabaseUpdater().UpdateAsync();
        await new KeyValueStore().SaveAsync("test-key", "stored value", JsonContext.Default.String);

        var value = await new KeyValueStore().GetAsync("test-key", JsonContext.Default.String);
        Assert.Equal("stored value", value);
    }
}
