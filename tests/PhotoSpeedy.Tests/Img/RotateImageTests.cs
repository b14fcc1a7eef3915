/*
 * Tests RotateImageCommand run through CommandOp. Rotating must change only the EXIF orientation
 * tag and leave the coded picture bytes identical; it must update the metadata of a full image
 * already loaded and raise one PropertyChanged on the iterator. Undo turns each of these back. A
 * file TagLib cannot parse makes DoAsync throw and leaves nothing to undo.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PhotoSpeedy.Command;
using PhotoSpeedy.Img;
using Xunit;

namespace PhotoSpeedy.Tests.Img;

public class RotateImageTests
{
    /// <summary>
    /// Written in the EXIF date format; it is used to check that the date survives the rotate and
    /// its undo.
    /// </summary>
    const string dateTaken = "2021:07:04 13:05:09";

    static TagLib.Image.ImageOrientation ExifOrientation(FileInfo file)
    {
        using var tagFile = (TagLib.Image.File)TagLib.File.Create(file.FullName);
        return tagFile.ImageTag.Orientation;
    }

    /// <summary>
    /// The bytes from the first start-of-scan marker on: the coded picture itself.
    /// </summary>
    static byte[] PictureData(FileInfo file)
    {
        var bytes = File.ReadAllBytes(file.FullName);
        // 0xFF 0xDA is the JPEG start-of-scan marker; the loop stops one byte early so that
        // bytes[i + 1] stays in range.
        for (int i = 0; i < bytes.Length - 1; i++)
        {
            if (bytes[i] == 0xFF && bytes[i + 1] == 0xDA)
            {
                return bytes[i..];
            }
        }
        throw new InvalidDataException("no start of scan");
    }

    [Fact]
    public async Task Rotate_TurnsTheExifOrientationOnly_UndoTurnsItBack()
    {
        var folder = TestFiles.NewFolder();
        var file = TestFiles.Picture(folder, "a.jpg", dateTaken: dateTaken);
        var pictureData = PictureData(file);
        var metadataStore = new ImageMetadataStore(NullLogger<ImageMetadataStore>.Instance);
        var loader = new ImageLoader(new ImageMemoryCache(metadataStore), new ImageFileCache(metadataStore));
        var iterator = new ImageIterator(folder);
        var refreshed = 0;
        iterator.PropertyChanged += (_, _) => refreshed++;
        var commandOp = new CommandOp();
        // The image is loaded before rotating so the test can see the command update an image that
        // is already in memory.
        var full = await loader.LoadFullImageAsync(iterator.Current!);

        await commandOp.DoAsync(new RotateImageCommand(iterator.Current!, metadataStore, iterator), default);

        // Going from TopLeft to RightTop is a quarter turn clockwise, which matches RotatedCW90 on
        // the loaded image.
        Assert.Equal(TagLib.Image.ImageOrientation.RightTop, ExifOrientation(file));
        Assert.Equal(ImageOrientation.RotatedCW90, full!.Metadata.Orientation);
        Assert.Equal(pictureData, PictureData(file));
        Assert.Equal(1, refreshed);
        Assert.True(commandOp.UndoCommandAvailable);

        await commandOp.UndoAsync(default);

        Assert.Equal(TagLib.Image.ImageOrientation.TopLeft, ExifOrientation(file));
        Assert.Equal(pictureData, PictureData(file));
        Assert.Equal(2, refreshed);
        Assert.False(commandOp.UndoCommandAvailable);
        var reloaded = await loader.LoadFullImageAsync(iterator.Current!);
        // After undo, a fresh load reads Normal orientation and still has both the size and the
        // date.
        Assert.Equal(ImageOrientation.Normal, reloaded!.Metadata.Orientation);
        Assert.Equal($"64 x 48, {new ExifDate(dateTaken)}", reloaded.ImageInfoString);
    }

    [Fact]
    public async Task Rotate_OfAFileThatCannotBeWritten_LeavesNothingToUndo()
    {
        var folder = TestFiles.NewFolder();
        File.WriteAllText(Path.Combine(folder.FullName, "kaputt.jpg"), "no picture");
        var metadataStore = new ImageMetadataStore(NullLogger<ImageMetadataStore>.Instance);
        var iterator = new ImageIterator(folder);
        var commandOp = new CommandOp();

        // The CorruptFileException from TagLib passes out of DoAsync.
        await Assert.ThrowsAsync<TagLib.CorruptFileException>(
            () => commandOp.DoAsync(new RotateImageCommand(iterator.Current!, metadataStore, iterator), default));

        Assert.False(commandOp.UndoCommandAvailable);
    }
}
