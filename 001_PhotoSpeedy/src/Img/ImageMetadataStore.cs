using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using TagLib;
using TagLib.IFD;
using TagLib.IFD.Tags;
using ExifOrientation = TagLib.Image.ImageOrientation;

namespace PhotoSpeedy.Img;

/// <summary>
/// Reads the metadata of a file from its EXIF once and shares it; a file changed since is read
/// again. The orientation is written back into the file's EXIF tag without re-encoding the picture.
/// </summary>
public class ImageMetadataStore(ILogger<ImageMetadataStore> logger)
{
    private readonly ConcurrentDictionary<string, ImageMetadata> store = new(StringComparer.OrdinalIgnoreCase);

    public ImageMetadata GetMetadata(ImageFile imageFile)
    {
        var lastWriteTimeUtc = System.IO.File.GetLastWriteTimeUtc(imageFile.FullName);
        if (store.TryGetValue(imageFile.FullName, out var metadata) && metadata.LastWriteTimeUtc == lastWriteTimeUtc)
        {
            return metadata;
        }

        metadata = new ImageMetadata(imageFile) { LastWriteTimeUtc = lastWriteTimeUtc };
        try
        {
            using var file = (TagLib.Image.File)TagLib.File.Create(imageFile.FullName);
            metadata.Orientation = FromExif(file.ImageTag.Orientation);
            metadata.Width = file.Properties.PhotoWidth;
            metadata.Height = file.Properties.PhotoHeight;
            var dateTaken = (file.GetTag(TagTypes.TiffIFD) as IFDTag)?.ExifIFD?.GetStringValue(0, (ushort)ExifEntryTag.DateTimeOriginal);
            metadata.DateTaken = dateTaken is null ? null : new ExifDate(dateTaken);
        }
        catch (Exception exc)
        {
            // A file without readable metadata is shown as it is.
            logger.LogDebug($"Cannot read the metadata of {imageFile}: {exc.Message}");
        }
        return store[imageFile.FullName] = metadata;
    }

    /// <summary>
    /// Applies the change to the shared metadata and writes the orientation into the file.
    /// </summary>
    public void ModifyMetadata(ImageFile imageFile, Action<ImageMetadata> modify)
    {
        var metadata = GetMetadata(imageFile);
        lock (metadata)
        {
            modify(metadata);
            using (var file = (TagLib.Image.File)TagLib.File.Create(imageFile.FullName))
            {
                file.GetTag(TagTypes.TiffIFD, true);
                file.ImageTag.Orientation = ToExif(metadata.Orientation);
                file.Save();
            }
            metadata.LastWriteTimeUtc = System.IO.File.GetLastWriteTimeUtc(imageFile.FullName);
        }
    }

    private static ImageOrientation FromExif(ExifOrientation orientation) => orientation switch
    {
        ExifOrientation.RightTop => ImageOrientation.RotatedCW90,
        ExifOrientation.BottomRight => ImageOrientation.Rotated180,
        ExifOrientation.LeftBottom => ImageOrientation.RotatedCW270,
        _ => ImageOrientation.Normal,
    };

    private static ExifOrientation ToExif(ImageOrientation orientation) => orientation switch
    {
        ImageOrientation.RotatedCW90 => ExifOrientation.RightTop,
        ImageOrientation.Rotated180 => ExifOrientation.BottomRight,
        ImageOrientation.RotatedCW270 => ExifOrientation.LeftBottom,
        _ => ExifOrientation.TopLeft,
    };
}
