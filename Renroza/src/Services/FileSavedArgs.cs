/*
 * Carries the path, file id and folder id of a saved file.
 */
namespace Renroza.Services;

public class FileSavedArgs
{
    public string FilePath;
    public string FileId;
    public string FolderId;
}
