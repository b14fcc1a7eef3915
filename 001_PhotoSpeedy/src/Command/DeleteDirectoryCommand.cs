/*
 * Undoable deletion of a directory. DoAsync sends it to the Windows Recycle Bin. UndoAsync
 * restores it from there, registers it again with DirectoryService and switches the app to its
 * node.
 */
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using Microsoft.VisualBasic.FileIO;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WindowsRecylceBin;

namespace PhotoSpeedy.Command;
public class DeleteDirectoryCommand : PhotoSpeedy.Command.ICommand
{
    DirectoryInfo _directory;
    AppCoordinator appCoordinator;
    DirectoryService directoryService;

    public DeleteDirectoryCommand(
        DirectoryInfo directory,
        AppCoordinator appCoordinator,
        DirectoryService directoryService)
    {
        _directory = directory;
        this.appCoordinator = appCoordinator;
        this.directoryService = directoryService;
    }

    public Task DoAsync(CancellationToken cancellationToken)
    {
        // OnlyErrorDialogs hides the progress dialog but still shows a dialog if the delete fails.
        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(
            _directory.FullName,
            UIOption.OnlyErrorDialogs,
            RecycleOption.SendToRecycleBin);
        // The deletion runs synchronously, so the task is already complete and the cancellation
        // token is never checked.
        return Task.CompletedTask;
    }

    public async Task UndoAsync(CancellationToken cancellationToken)
    {
        RecycleBin.ForCurrentUser().Restore(_directory.FullName);
        // DirectoryCreated can return null, and then the current node is left unchanged.
        var node = directoryService.DirectoryCreated(_directory);
        if (node != null)
        {
            await appCoordinator.ChangeNodeAsync(node, selectNode: true, cancellationToken);
        }
    }
}
