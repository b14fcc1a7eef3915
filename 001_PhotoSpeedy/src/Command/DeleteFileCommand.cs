using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using Microsoft.VisualBasic.FileIO;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WindowsRecylceBin;

namespace PhotoSpeedy.Command;

/*
 * A single command to undo and redo file deletions.
 */
public class DeleteFileCommand : PhotoSpeedy.Command.ICommand
{
    FileInfo _file;
    AppCoordinator appCoordinator;
    DirectoryService directoryService;

    public DeleteFileCommand(
        FileInfo file,
        AppCoordinator appCoordinator,
        DirectoryService directoryService)
    {
        _file = file;
        this.appCoordinator = appCoordinator;
        this.directoryService = directoryService;
    }

    public Task DoAsync(CancellationToken cancellationToken)
    {
        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(
            _file.FullName,
            UIOption.OnlyErrorDialogs,
            RecycleOption.SendToRecycleBin);

        // Requires a current node; the deleted file is assumed to belong to it.
        directoryService.CurrentNode!.ImageIterator.FileDeleted(_file);  // Notify before we start watching - we don't want the watcher event firing first

        return Task.CompletedTask;
    }

    public async Task UndoAsync(CancellationToken cancellationToken)
    {
        RecycleBin.ForCurrentUser().Restore(_file.FullName);
        // Expands to the file's folder in case the user has since moved elsewhere in the tree.
        var node = (await directoryService.ExpandToDirectoryAsync(_file.Directory!.FullName, CancellationToken.None))
            ?.LastOrDefault();
        if (node != null)
        {
            await appCoordinator.ChangeNodeAsync(node, selectNode: true, cancellationToken);
        }
        // The restored file goes to its own folder's list, where that folder was found.
        node?.ImageIterator.FileCreated(_file);
    }
}
