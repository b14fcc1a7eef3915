/*
 * Undoable quarter turn of an image, made by changing its orientation in ImageMetadataStore. After
 * each change the given ImageIterator is refreshed so the display follows.
 */
using PhotoSpeedy.Img;
using System.Threading;
using System.Threading.Tasks;

namespace PhotoSpeedy.Command;

/*
 * A single command to rotate and unrotate an image
 * at the exif level.
 */
public class RotateImageCommand : PhotoSpeedy.Command.ICommand
{
    ImageFile imageFile;
    ImageMetadataStore imageMetadataStore;
    ImageIterator imageIterator;

    public RotateImageCommand(
        ImageFile imageFile,
        ImageMetadataStore imageMetadataStore,
        ImageIterator imageIterator)
    {
        this.imageFile = imageFile;
        this.imageMetadataStore = imageMetadataStore;
        this.imageIterator = imageIterator;
    }

    public Task DoAsync(CancellationToken cancellationToken)
    {
        // Turns the stored orientation one step to the right.
        imageMetadataStore.ModifyMetadata(imageFile, metadata =>
        {
            metadata.Orientation = metadata.Orientation.RotateRight();
        });
        // Refresh comes after the metadata change, so the shown image uses the new orientation.
        imageIterator.RefreshImage();
        return Task.CompletedTask;
    }

    public Task UndoAsync(CancellationToken cancellationToken)
    {
        // Undo turns one step left, the counterpart of DoAsync's right turn, and then refreshes
        // the same iterator.
        imageMetadataStore.ModifyMetadata(imageFile, metadata =>
        {
            metadata.Orientation = metadata.Orientation.RotateLeft();
        });
        imageIterator.RefreshImage();
        return Task.CompletedTask;
    }
}
