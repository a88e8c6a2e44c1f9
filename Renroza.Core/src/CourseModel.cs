using Renroza.Core.Localization;
using System;

namespace Renroza.Core
{
    /// <summary>
    /// Course metadata exchanged with the server; Id, Author and Name build the display name.
    /// </summary>
    public class CourseModel
    {
        public string Id { get; set; }
        public string Author { get; set; }
        public string Name { get; set; }
        public DateTime ReleaseDateUtc { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public int LessonsCount { get; set; }
        public string Link { get; set; }
        public TablatureWritePermission WriteAccess { get; set; }

        /* Hash of the file bytes. 
         * This avoid having to download the binary to check if there is a new version.
         * Considering the amount of public courses, it is more likely to be the case
         * than the private resources in the TabLibrary.
         * Having the same name with a different hash is a new version;
         */
        public string Hash { get; set; }

        public string GetDisplayName()
        {
            return Author + " - " + Name;
        }
    }
}
