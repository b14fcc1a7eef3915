namespace PhotoSpeedy.Img;

/// <summary>
/// A picture file. Two instances of one path are equal, so a fresh instance finds the one in a
/// list; the mark (IsSelected) belongs to the instance.
/// </summary>
public class ImageFile : IEquatable<ImageFile>
{
    public ImageFile(FileInfo file)
    {
        File = file;
    }

    public FileInfo File { get; }

    public string FullName => File.FullName;

    /// <summary>
    /// The mark that Space toggles and that the export collects.
    /// </summary>
    public bool IsSelected { get; set; }

    public bool Equals(ImageFile? other) => other is not null && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object? obj) => Equals(obj as ImageFile);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(FullName);

    public override string ToString() => FullName;
}
