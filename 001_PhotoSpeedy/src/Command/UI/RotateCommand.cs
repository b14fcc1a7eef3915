/*
 * Rotate button and Ctrl+R binding. It is enabled while an image is shown. On execute it creates a
 * RotateImageCommand for the current image and runs it through CommandOp, so it can be undone
 * later.
 */
using PhotoSpeedy.Img;
using PhotoSpeedy.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PhotoSpeedy.UI;
using System.Threading;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;

namespace PhotoSpeedy.Command.UI;
class RotateCommand : CommandBase
{
    private readonly CommandOp commandOp;
    private readonly MainViewModel viewModel;
    private readonly AppCoordinator appCoordinator;
    private readonly ImageMetadataStore imageMetadataStore;

    DirectoryNode? CurrentNode => viewModel.DirectoryService.CurrentNode;
    BitmapSource? CurrentImage => viewModel?.ImageProvider?.CurrentImage;

    public RotateCommand(CommandOp commandOp, MainViewModel viewModel, AppCoordinator appCoordinator, ImageMetadataStore imageMetadataStore) : base(false, false)
    {
        this.commandOp = commandOp;
        this.viewModel = viewModel;
        this.appCoordinator = appCoordinator;
        this.imageMetadataStore = imageMetadataStore;
        // Re-checks CanExecute whenever CurrentImage changes, the same way as the delete command.
        viewModel.ImageProvider.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(viewModel.ImageProvider.CurrentImage))
            {
                this.NotifyCanExecuteChanged();
            }
        };
    }
    /// <summary>
    /// Resource text followed by the Ctrl+R gesture in parentheses, as built by TooltipHelper.Join.
    /// </summary>
    public static string Tooltip => TooltipHelper.Join(Properties.Resources.RotateButtonTooltip, new KeyGesture(Key.R, ModifierKeys.Control));


    public override bool CanExecute(object? parameter)
    {
        // This checks only the displayed image. ExecuteAsync checks the node and its iterator
        // separately.
        return CurrentImage is not null;
    }

    public override async Task ExecuteAsync(object? parameter, CancellationToken cancellationToken)
    {
        if (CurrentNode is not null && CurrentNode.ImageIterator is not null)
        {
            // The iterator is captured now and stored in the command. Undo therefore refreshes
            // this node's iterator even if another node has become current.
            var command = new RotateImageCommand(CurrentNode.ImageIterator.Current, imageMetadataStore, CurrentNode.ImageIterator);
            await commandOp.DoAsync(command, cancellationToken);
        }
    }
}
