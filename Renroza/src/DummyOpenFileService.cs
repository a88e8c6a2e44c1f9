/*
 * Implements IOpenFileService without doing anything: every method finishes at once without
 * opening, creating or downloading. The bool methods report true, and OpenTabLibraryFileAsync
 * gives a null editor. The interface's default course overloads are not overridden here, so they
 * route to the id-based OpenCourseAsync and also report true.
 */
using Renroza.Core;
using Renroza.ViewModels;
using System;
using System.Threading.Tasks;

namespace Renroza
{
    public class DummyOpenFileService : IOpenFileService
    {
        public Task CreateNewFileAsync()
        {
            return Task.CompletedTask;
        }

        public Task<bool> OpenCourseAsync(string courseId, string courseName, TablatureWritePermission writePermission)
        {
            return Task.FromResult(true);
        }

        public Task OpenLocalFileAsync(LocalFileViewModel localFile)
        {
            return Task.CompletedTask;
        }

        public Task<TablatureEditorViewModel?> OpenTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree)
        {
            return Task.FromResult<TablatureEditorViewModel?>(null);
        }

        public Task<bool> CanCloseOpenFilesAsync(bool logout)
        {
            return Task.FromResult(true);
        }

        public Task<bool> DownloadTabLibraryFileAsync(string tablatureId, string fileName, bool? isFree, string folderId)
        {
            return Task.FromResult(true);
        }

        public Task ReviewTabLibraryFileAsync(TablatureSubmittedNotification notification, Guid notificationId)
        {
            return Task.CompletedTask;
        }
    }
}
