/*
 * Tests ExportViewModel writing pictures to ExportPath under ExportFolderName. A custom width
 * scales the height in proportion, original size keeps the dimensions, and a lower quality index
 * gives a smaller file. The chosen options are also stored back in AppSettings. Each test gets a
 * new folder with a 400×300 JPEG and a 200×400 PNG.
 */
using ImageMagick;
using PhotoSpeedy.Img;
using PhotoSpeedy.Settings;
using PhotoSpeedy.UI;
using Xunit;

namespace PhotoSpeedy.Tests.Export;

public class ExportTests
{
    readonly DirectoryInfo folder = TestFiles.NewFolder();
    readonly AppSettings settings = new();
    readonly ExportViewModel viewModel;

    public ExportTests()
    {
        settings.ExportPath = Path.Combine(folder.FullName, "exports");
        viewModel = new ExportViewModel(settings)
        {
            ExportFolderName = "Trip",
            ExportImagesFiles =
            [
                new ImageFile(TestFiles.Picture(folder, "a.jpg", 400, 300)),
                new ImageFile(TestFiles.Picture(folder, "b.png", 200, 400)),
            ],
        };
    }

    /// <summary>
    /// Reads the pixel size of an exported file with Magick.NET.
    /// </summary>
    static (uint, uint) SizeOf(string path)
    {
        using var image = new MagickImage(path);
        return (image.Width, image.Height);
    }

    /// <summary>
    /// The exported file's path under the export folder "Trip".
    /// </summary>
    string Exported(string name) => Path.Combine(settings.ExportPath, "Trip", name);

    [Fact]
    public async Task CustomWidth_KeepsTheProportions()
    {
        viewModel.ExportSizeOption = ExportViewModel.SizeOption.Custom;
        viewModel.ExportResizeWidth = 100;

        await viewModel.ExportCommand.ExecuteAsync(null);

        // Width 100 of 400 scales by 0.25, so 400×300 becomes 100×75, and 200×400 becomes 100×200.
        Assert.Equal((100u, 75u), SizeOf(Exported("a.jpg")));
        // The PNG source is expected under a .jpg name.
        Assert.Equal((100u, 200u), SizeOf(Exported("b.jpg")));
        Assert.Equal(100, viewModel.ExportProgress);
        Assert.Equal(ExportViewModel.SizeOption.Custom, settings.ExportSizeOption);
        Assert.Equal(100, settings.ExportResizeWidth);
    }

    [Fact]
    public async Task OriginalSize_KeepsTheSize_LowerQualityGivesASmallerFile()
    {
        // Original size is the starting option, so the sizes must stay 400×300 and 200×400.
        Assert.Equal(ExportViewModel.SizeOption.Original, viewModel.ExportSizeOption);

        await viewModel.ExportCommand.ExecuteAsync(null);
        // Length at the default quality. The second export overwrites the same files at index 0.
        var highQualityLength = new FileInfo(Exported("a.jpg")).Length;
        viewModel.ExportQualityIndex = 0;
        await viewModel.ExportCommand.ExecuteAsync(null);

        Assert.Equal((400u, 300u), SizeOf(Exported("a.jpg")));
        Assert.Equal((200u, 400u), SizeOf(Exported("b.jpg")));
        Assert.True(new FileInfo(Exported("a.jpg")).Length < highQualityLength);
        Assert.Equal(0, settings.ExportQualityIndex);
    }
}
