namespace Renroza.Services;

/// <summary>
/// The kinds of files the open and save dialogs filter on.
/// </summary>
public enum FileType
{
    Pan,
    Pdf,
    Wav,
    Mp3,
}
