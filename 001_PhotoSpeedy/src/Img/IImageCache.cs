/*
 * Image cache contract. TryGetImageAsync returns a found flag with the ImageLoaded, and
 * AddImageAsync adds an image by its ImageFile.
 */
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Util;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace PhotoSpeedy.Img;

public interface IImageCache
{
    Task<(bool, ImageLoaded)> TryGetImageAsync(ImageFile imageFile, CancellationToken cancellationToken);
    Task AddImageAsync(ImageFile imageFile, CancellationToken cancellationToken);
}
