/*
 * Wraps a decoded preview, keeping the preview file as ImageFile but showing the original file's
 * name.
 */
using ImageMagick;

namespace PhotoSpeedy.Img;

public class ImagePreviewLoaded : ImageLoaded
{
    public ImagePreviewLoaded(MagickImage magickImage, ImageFile imagePreviewFile, ImageFile imageOriginalFile, ImageMetadata imageMetadata) : base(magickImage, imageMetadata)
    {
        ImageFile = imagePreviewFile;
        Name = imageOriginalFile.File.Name;
    }
}
