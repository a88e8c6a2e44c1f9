namespace Renroza.Core;

/// <summary>
/// Reads a .pan file of the legacy tablature folder for the migration, which compares when the
/// file was created with the creation time of its database row.
/// </summary>
public static class PanFiles
{
    public static Result<LegacyPanFile> ReadBenTablatureFile(FileStream stream)
    {
        var result = PanFileReader.ReadFromStream(stream);
        if (!result.IsSuccess)
            return Result<LegacyPanFile>.Failure(result.Error!, result.Exception);

        var created = new DateTimeOffset(File.GetCreationTimeUtc(stream.Name));
        return Result<LegacyPanFile>.Success(new LegacyPanFile
        {
            File = result.Value,
            BendBon20180307 = new LegacyPanFileInfo { CreatedTimestamp = created.ToUnixTimeSeconds() },
        });
    }
}

public class LegacyPanFile
{
    public PanFile File { get; set; }

    /// <summary>
    /// Named as the migration reads it.
    /// </summary>
    public LegacyPanFileInfo BendBon20180307 { get; set; }
}

public class LegacyPanFileInfo
{
    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long CreatedTimestamp { get; set; }
}
