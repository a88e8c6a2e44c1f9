using Microsoft.EntityFrameworkCore;
using Renroza.Core;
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

    // The handpans page sets the numbering convention with flush: false; the settings service
    // writes it by itself. Get waits for the lock that the write holds, so the file is whole.
    [Fact]
    public async Task ApplicationSettings_ChangeLeftForLater_IsWrittenByItself()
    {
        var settings = new ApplicationSettings();
        settings.Set(s => s.NumberingConvention, HandpanNumberingConvention.LowestToHighest, flush: false);
        Assert.False(File.Exists(Paths.SettingsFile));

        await WaitUntilAsync(() => File.Exists(Paths.SettingsFile));
        settings.Get(s => s.NumberingConvention);
        var loaded = new ApplicationSettings();
        await loaded.LoadSettingsAsync();
        Assert.Equal(HandpanNumberingConvention.LowestToHighest, loaded.Get(s => s.NumberingConvention));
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
