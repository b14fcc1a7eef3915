using ImageMagick;

namespace PhotoSpeedy.Img;

/// <summary>
/// Keeps the last few full pictures in memory: the current one, its two neighbours and a little
/// more. An entry whose file was written since is not served.
/// </summary>
public class ImageMemoryCache(ImageMetadataStore imageMetadataStore) : IImageCache
{
    private const int capacity = 5;
    private readonly List<(DateTime LastWriteTimeUtc, ImageLoaded Image)> entries = [];

    public Task<(bool, ImageLoaded)> TryGetImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        var lastWriteTimeUtc = File.GetLastWriteTimeUtc(imageFile.FullName);
        lock (entries)
        {
            var index = entries.FindIndex(entry => entry.Image.ImageFile.Equals(imageFile) && entry.LastWriteTimeUtc == lastWriteTimeUtc);
            if (index < 0)
            {
                return Task.FromResult((false, (ImageLoaded)null!));
            }

            // The one asked for last is dropped last.
            var entry = entries[index];
            entries.RemoveAt(index);
            entries.Add(entry);
            return Task.FromResult((true, entry.Image));
        }
    }

    public async Task AddImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        var lastWriteTimeUtc = File.GetLastWriteTimeUtc(imageFile.FullName);
        var image = await Task.Run(() => new MagickImage(imageFile.File), cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();
        var loaded = new ImageLoaded(image, imageMetadataStore.GetMetadata(imageFile));
        lock (entries)
        {
            entries.RemoveAll(entry => entry.Image.ImageFile.Equals(imageFile));
            entries.Add((lastWriteTimeUtc, loaded));
            if (entries.Count > capacity)
            {
                entries.RemoveAt(0);
            }
        }
    }
}
