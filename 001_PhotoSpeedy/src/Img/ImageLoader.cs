using ImageMagick;

namespace PhotoSpeedy.Img;

/// <summary>
/// Loads previews through the file cache and full pictures through the memory cache, making what
/// a cache lacks.
/// </summary>
public class ImageLoader(ImageMemoryCache imageMemoryCache, ImageFileCache imageFileCache)
{
    public Task<ImageLoaded?> LoadPreviewAsync(ImageFile imageFile, CancellationToken cancel = default)
        => LoadAsync(imageFileCache, imageFile, cancel);

    public Task<bool> PreviewAvailableAsync(ImageFile imageFile, CancellationToken cancellationToken)
        => Task.FromResult(imageFileCache.Contains(imageFile));

    /// <summary>
    /// From memory only; the disk is not read.
    /// </summary>
    public async Task<(bool, ImageLoaded?)> TryLoadFullImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
        => await imageMemoryCache.TryGetImageAsync(imageFile, cancellationToken);

    public Task<ImageLoaded?> LoadFullImageAsync(ImageFile imageFile, CancellationToken cancel = default)
        => LoadAsync(imageMemoryCache, imageFile, cancel);

    private static async Task<ImageLoaded?> LoadAsync(IImageCache cache, ImageFile imageFile, CancellationToken cancellationToken)
    {
        var (found, image) = await cache.TryGetImageAsync(imageFile, cancellationToken);
        if (!found)
        {
            try
            {
                await cache.AddImageAsync(imageFile, cancellationToken);
            }
            catch (MagickException)
            {
                // A file that ImageMagick cannot read, a broken or half-copied one, is no picture.
                return null;
            }
            (found, image) = await cache.TryGetImageAsync(imageFile, cancellationToken);
        }
        return found ? image : null;
    }
}
