/*
 * Delete button and key binding. It is enabled while the image provider shows an image. On execute
 * it wraps the file under the current node's image iterator in a DeleteFileCommand and runs it
 * through CommandOp, the same object UndoCommand uses to reverse commands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.UI;
using PhotoSpeedy.Util;
using PhotoSpeedy.Img;
using System.Threading;

namespace PhotoSpeedy.Command.UI;
class DeleteCommand : CommandBase
{
    private readonly CommandOp commandOp;
    private readonly MainViewModel viewModel;
    private readonly AppCoordinator appCoordinator;

    DirectoryNode? CurrentNode => viewModel.DirectoryService.CurrentNode;
    BitmapSource? CurrentImage => viewModel?.ImageProvider?.CurrentImage;

    public DeleteCommand(CommandOp commandOp, MainViewModel viewModel, AppCoordinator appCoordinator) : base(false, false)
    {
        this.commandOp = commandOp;
        this.viewModel = viewModel;
        this.appCoordinator = appCoordinator;
        // Re-checks CanExecute each time CurrentImage changes, so the button's enabled state
        // follows the shown image.
        viewModel.ImageProvider.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(viewModel.ImageProvider.CurrentImage))
            {
                this.NotifyCanExecuteChanged();
            }
        };
    }
    public static string Tooltip => TooltipHelper.Join(Properties.Resources.DeleteButtonTooltip, new KeyGesture(Key.Delete));


    public override bool CanExecute(object? parameter)
    {
        // This checks only the provider's image. ExecuteAsync checks the node and iterator again
        // and does nothing if either is missing.
        return CurrentImage is not null;
    }


    public override async Task ExecuteAsync(object? parameter, CancellationToken cancellationToken)
    {
        if (CurrentNode is not null && CurrentNode.ImageIterator is not null)
        {
            // The file is read at the moment of execution. DirectoryService is passed so the
            // command can tell the current node's iterator about the deletion.
            var command = new DeleteFileCommand(CurrentNode.ImageIterator.Current.File, appCoordinator, viewModel.DirectoryService);
            await commandOp.DoAsync(command, cancellationToken);
        }
    }
}
