/*
 * Carries the ids of moved files and the id of their new folder.
 */
using System.Collections.Generic;

namespace Renroza.Services;

public class FilesMovedArgs
{
    public List<string> FileIds;
    public string NewFolderId;
}
