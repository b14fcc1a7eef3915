using System.Windows.Media.Imaging;
using ImageMagick;

namespace PhotoSpeedy.Img;

/// <summary>
/// A picture read into memory, with the shared metadata of its file.
/// </summary>
public class ImageLoaded
{
    private readonly MagickImage magickImage;

    public ImageLoaded(MagickImage magickImage, ImageMetadata imageMetadata)
    {
        this.magickImage = magickImage;
        Metadata = imageMetadata;
        ImageFile = imageMetadata.ImageFile;
        Name = imageMetadata.ImageFile.File.Name;
    }

    public ImageMetadata Metadata { get; }

    public ImageFile ImageFile { get; init; }

    public string Name { get; init; }

    /// <summary>
    /// The size of the original picture (also for a preview) and, where known, the date taken.
    /// </summary>
    public string ImageInfoString
    {
        get
        {
            var width = Metadata.Width > 0 ? Metadata.Width : (int)magickImage.Width;
            var height = Metadata.Height > 0 ? Metadata.Height : (int)magickImage.Height;
            var size = $"{width} x {height}";
            return Metadata.DateTaken is null ? size : $"{size}, {Metadata.DateTaken}";
        }
    }

    /// <summary>
    /// The picture turned by the orientation the metadata has now.
    /// </summary>
    public async Task<BitmapSource> GetBitmapAsync(CancellationToken cancellationToken)
    {
        using var image = (MagickImage)magickImage.Clone();
        image.Rotate(90 * (int)Metadata.Orientation);
        return await BitmapLoader.LoadBitmapAsync(image, cancellationToken);
    }
}
