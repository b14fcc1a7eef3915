/*
 * Tests that SettingsService writes AppSettings to a JSON file under TestFiles.Root and reads them
 * back. A trailing comma in a hand-edited file is accepted, and unreadable JSON gives default
 * settings.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PhotoSpeedy.Settings;
using PhotoSpeedy.UI;
using Xunit;

namespace PhotoSpeedy.Tests.App;

public class SettingsServiceTests
{
    /// <summary>
    /// The file the service is expected to use. The second test writes it directly.
    /// </summary>
    static readonly string settingsFile = Path.Combine(TestFiles.Root, "config", "PhotoSpeedy", "settings.json");

    static SettingsService NewService() => new(NullLogger<SettingsService>.Instance);

    [Fact]
    public void SavedSettings_LoadBack()
    {
        var service = NewService();
        service.Save(new AppSettings { LastImage = "/pictures/trip", DirectoryTreeWidth = "312", ExportSizeOption = ExportViewModel.SizeOption.Custom });

        // A new service instance, so the values must come from the file, not from memory.
        var settings = NewService().Load();

        Assert.Equal("/pictures/trip", settings.LastImage);
        Assert.Equal("312", settings.DirectoryTreeWidth);
        Assert.Equal(ExportViewModel.SizeOption.Custom, settings.ExportSizeOption);
    }

    [Fact]
    public void HandEditedFileWithTrailingComma_Loads_BrokenFileGivesDefaults()
    {
        var service = NewService();

        File.WriteAllText(settingsFile, """{ "LastImage": "/pictures/edited", "ExportQualityIndex": 0, }""");
        var edited = service.Load();
        File.WriteAllText(settingsFile, """{ "LastImage": """);
        var broken = service.Load();

        Assert.Equal("/pictures/edited", edited.LastImage);
        Assert.Equal(0, edited.ExportQualityIndex);
        // The cut-off JSON yields a fresh AppSettings; 2 is the quality index the test expects by
        // default.
        Assert.Null(broken.LastImage);
        Assert.Equal(2, broken.ExportQualityIndex);
    }
}
