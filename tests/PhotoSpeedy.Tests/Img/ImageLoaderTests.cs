/*
 * Tests ImageLoader built on one metadata store shared by a memory cache and a file cache, with
 * each test working on its own folder of generated pictures. A second loader built over the same
 * cache folder stands for a restart, so a preview written by the first loader must be found and
 * reused. The tests also check that a full image is kept in memory only once it is loaded, that a
 * rewritten file misses both caches, and that an unreadable file gives null without stopping later
 * loads.
 */
using ImageMagick;
using Microsoft.Extensions.Logging.Abstractions;
using PhotoSpeedy.Img;
using Xunit;

namespace PhotoSpeedy.Tests.Img;

public class ImageLoaderTests
{
    readonly DirectoryInfo folder = TestFiles.NewFolder();

    /// <summary>
    /// A loader as the app's container makes it; a new one stands for a restart.
    /// </summary>
    static ImageLoader NewLoader()
    {
        var metadataStore = new ImageMetadataStore(NullLogger<ImageMetadataStore>.Instance);
        return new ImageLoader(new ImageMemoryCache(metadataStore), new ImageFileCache(metadataStore));
    }

    [Fact]
    public async Task Preview_IsMadeOnceThenComesFromTheFileCache()
    {
        var imageFile = new ImageFile(TestFiles.Picture(folder, "big.jpg", 2000, 1500));
        var loader = NewLoader();
        // Nothing is cached before the first load.
        Assert.False(await loader.PreviewAvailableAsync(imageFile, default));

        var preview = await loader.LoadPreviewAsync(imageFile);

        Assert.IsType<ImagePreviewLoaded>(preview);
        Assert.Equal("big.jpg", preview.Name);
        // The info string gives the size of the source picture, not the size of the preview.
        Assert.Equal("2000 x 1500", preview.ImageInfoString);
        var previewFile = preview.ImageFile.File;
        Assert.NotEqual(folder.FullName, previewFile.DirectoryName);
        using (var previewImage = new MagickImage(previewFile))
        {
            Assert.Equal(1280u, previewImage.Width);
        }

        // The cached bytes must be unchanged after the restarted loader reports the preview and
        // serves it.
        var written = File.ReadAllBytes(previewFile.FullName);
        var restarted = NewLoader();
        Assert.True(await restarted.PreviewAvailableAsync(imageFile, default));
        Assert.NotNull(await restarted.LoadPreviewAsync(imageFile));
        Assert.Equal(written, File.ReadAllBytes(previewFile.FullName));
    }

    [Fact]
    public async Task FullImage_IsInMemoryOnlyAfterLoading()
    {
        var imageFile = new ImageFile(TestFiles.Picture(folder, "a.jpg"));
        var loader = NewLoader();

        var (foundBefore, _) = await loader.TryLoadFullImageAsync(imageFile, default);
        var full = await loader.LoadFullImageAsync(imageFile);
        var (foundAfter, fromMemory) = await loader.TryLoadFullImageAsync(imageFile, default);

        Assert.False(foundBefore);
        Assert.IsNotType<ImagePreviewLoaded>(full);
        Assert.True(foundAfter);
        // It is the same instance, so the second try is served from memory.
        Assert.Same(full, fromMemory);
    }

    [Fact]
    public async Task ChangedFile_IsNotServedStale()
    {
        var file = TestFiles.Picture(folder, "a.jpg");
        var imageFile = new ImageFile(file);
        var loader = NewLoader();
        await loader.LoadPreviewAsync(imageFile);
        await loader.LoadFullImageAsync(imageFile);

        TestFiles.Picture(folder, "a.jpg", 80, 60);
        // The write time is pushed a minute ahead so that it surely differs from the one recorded
        // when the caches were filled.
        File.SetLastWriteTimeUtc(file.FullName, File.GetLastWriteTimeUtc(file.FullName).AddMinutes(1));

        Assert.False(await loader.PreviewAvailableAsync(imageFile, default));
        Assert.False((await loader.TryLoadFullImageAsync(imageFile, default)).Item1);
        Assert.Equal("80 x 60", (await loader.LoadPreviewAsync(imageFile))!.ImageInfoString);
        Assert.Equal("80 x 60", (await loader.LoadFullImageAsync(imageFile))!.ImageInfoString);
    }

    [Fact]
    public async Task BrokenFile_GivesNoPicture_AndTheNextStillLoads()
    {
        var broken = new ImageFile(new FileInfo(Path.Combine(folder.FullName, "kaputt.jpg")));
        // The file holds text under a .jpg name: both loads return null instead of throwing, and
        // the good file after it still loads.
        File.WriteAllText(broken.FullName, "kein Bild");
        var good = new ImageFile(TestFiles.Picture(folder, "gut.jpg"));
        var loader = NewLoader();

        Assert.Null(await loader.LoadPreviewAsync(broken));
        Assert.Null(await loader.LoadFullImageAsync(broken));
        Assert.NotNull(await loader.LoadPreviewAsync(good));
        Assert.NotNull(await loader.LoadFullImageAsync(good));
    }
}
