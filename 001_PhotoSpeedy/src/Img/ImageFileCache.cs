/*
 * Keeps a downscaled JPEG preview of each picture on disk, named by a hash of its lower-cased
 * path. AddImageAsync writes the preview and stamps it with the original's last write time.
 * Contains and TryGetImageAsync accept a preview only while that stamp still equals the original's
 * time, so a written original counts as uncached until it is added again.
 */
using System.Security.Cryptography;
using System.Text;
using ImageMagick;
using Sofa.Util.IO;

namespace PhotoSpeedy.Img;

/// <summary>
/// Keeps previews as small JPEG files under LocalApplicationData/PhotoSpeedy, so that they outlast
/// a restart. A preview carries its original's last write time, so a changed original is read
/// again.
/// </summary>
public class ImageFileCache : IImageCache
{
    /// <summary>
    /// Thumbnail with Greater only shrinks and keeps proportions: a 4000 x 3000 picture becomes
    /// 1280 x 960, while an 800 x 600 one stays as it is.
    /// </summary>
    private const int previewSize = 1280;
    private const int previewQuality = 85;
    private readonly ImageMetadataStore imageMetadataStore;
    private readonly DirectoryInfo cacheDirectory;

    public ImageFileCache(ImageMetadataStore imageMetadataStore)
    {
        this.imageMetadataStore = imageMetadataStore;
        cacheDirectory = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
            .SubDirectory("PhotoSpeedy")
            .SubDirectory("Previews")
            .CreateIfNotExists();
    }

    public bool Contains(ImageFile imageFile)
    {
        var previewFile = PreviewFile(imageFile);
        // The times must be exactly equal; any difference means no usable preview.
        return previewFile.Exists && previewFile.LastWriteTimeUtc == File.GetLastWriteTimeUtc(imageFile.FullName);
    }

    public async Task<(bool, ImageLoaded)> TryGetImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        if (!Contains(imageFile))
        {
            // The image is null whenever the flag is false, so callers test the flag first.
            return (false, null!);
        }

        var previewFile = PreviewFile(imageFile);
        var image = await Task.Run(() => new MagickImage(previewFile), cancellationToken);
        // Metadata is read from the original, because Strip removed the preview's own profiles.
        return (true, new ImagePreviewLoaded(image, new ImageFile(previewFile), imageFile, imageMetadataStore.GetMetadata(imageFile)));
    }

    public Task AddImageAsync(ImageFile imageFile, CancellationToken cancellationToken) => Task.Run(() =>
    {
        // Read before decoding, so a write to the original during the work leaves the preview with
        // the older time, and it is made again on the next check.
        var lastWriteTimeUtc = File.GetLastWriteTimeUtc(imageFile.FullName);
        using var image = new MagickImage(imageFile.File);
        image.Thumbnail(new MagickGeometry(previewSize, previewSize) { Greater = true });
        image.Strip();
        image.Quality = previewQuality;
        // Checked after the costly decode and before any write, so a cancelled call leaves no file
        // behind.
        cancellationToken.ThrowIfCancellationRequested();

        // Written beside its place and then moved there, so that no half-written preview is read.
        var tempFile = cacheDirectory.File(Guid.NewGuid() + ".tmp");
        image.Write(tempFile, MagickFormat.Jpeg);
        // The stamp is set on the temporary file, and the rename within the same folder carries it
        // over to the preview.
        tempFile.LastWriteTimeUtc = lastWriteTimeUtc;
        tempFile.MoveTo(PreviewFile(imageFile).FullName, overwrite: true);
    }, cancellationToken);

    private FileInfo PreviewFile(ImageFile imageFile)
    {
        // Lower-casing matches the case-insensitive equality of ImageFile, so paths differing only
        // in case share one preview; the hex hash gives a 64-character name of plain characters.
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(imageFile.FullName.ToLowerInvariant()));
        return cacheDirectory.File(Convert.ToHexString(hash) + ".jpg");
    }
}
