namespace PhotoSpeedy.Img;

/// <summary>
/// What the EXIF of a picture file says of it. One instance a file is shared by everything that
/// shows the picture, so a change of Orientation shows at once.
/// </summary>
public class ImageMetadata
{
    public ImageMetadata(ImageFile imageFile)
    {
        ImageFile = imageFile;
    }

    public ImageFile ImageFile { get; }

    public ImageOrientation Orientation { get; set; }

    /// <summary>
    /// The date taken; null where the file has none.
    /// </summary>
    public ExifDate? DateTaken { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    /// <summary>
    /// The file's last write time when it was read, to tell a changed file.
    /// </summary>
    public DateTime LastWriteTimeUtc { get; set; }
}
