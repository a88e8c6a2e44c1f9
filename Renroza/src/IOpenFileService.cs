/*
 * Declares the operations used to create, open, download and review tablature files and courses,
 * and to ask whether open files may be closed. The two course overloads have default bodies that
 * reduce a course to its id, an "Author - Name" title and its write access.
 */
using Renroza.Core;
using Renroza.ViewModels;
using System;
using System.Threading.Tasks;

namespace Renroza
{
    public interface IOpenFileService
    {
        /// <summary>
        /// Default interface members like these are reachable only through an IOpenFileService
        /// reference.
        /// </summary>
        public Task<bool> OpenCourseAsync(CourseViewModel course)
        {
            return OpenCourseAsync(course.Model);
        }

        public Task<bool> OpenCourseAsync(CourseModel course)
        {
            return OpenCourseAsync(course.Id, course.Author + " - " + course.Name, course.WriteAccess);
        }

        Task CreateNewFileAsync();
        Task OpenLocalFileAsync(LocalFileViewModel localFile);
        Task<TablatureEditorViewModel?> OpenTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree);
        Task ReviewTabLibraryFileAsync(TablatureSubmittedNotification notification, Guid notificationId);
        Task<bool> DownloadTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree, string folderId);
        Task<bool> CanCloseOpenFilesAsync(bool logout);
        Task<bool> OpenCourseAsync(string courseId, string fileName, TablatureWritePermission writePermission);
    }
}
