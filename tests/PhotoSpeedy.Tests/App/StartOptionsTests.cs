/*
 * Tests StartOptions' command-line parsing on top of Sofa.CliArguments. A leading keyless path
 * becomes the start image, "-log" sets the log level with case ignored, and an unknown level or
 * option throws OptionsException.
 */
using Microsoft.Extensions.Logging;
using Sofa.CliArguments;
using Xunit;

namespace PhotoSpeedy.Tests.App;

public class StartOptionsTests
{
    [Fact]
    public void NoArguments_NoOptions()
    {
        var options = new StartOptions([]);

        Assert.True(options.NoOptions);
        Assert.Null(options.StartImageFile);
        // With no arguments, Information is the expected default level.
        Assert.Equal(LogLevel.Information, options.LogLevel);
    }

    [Fact]
    public void ImagePathWithSpaces_IsTheWholePath()
    {
        var path = Path.Combine(TestFiles.Root, "My Pictures", "a b.jpg");

        // The path with spaces is one argument. The keyless join quotes it, and the whole path
        // must come back intact.
        var options = new StartOptions([path]);

        Assert.False(options.NoOptions);
        Assert.Equal(path, options.StartImageFile!.FullName);
    }

    /// <summary>
    /// The "INFO" row checks that the level name is matched ignoring case.
    /// </summary>
    [Theory]
    [InlineData("trace", LogLevel.Trace)]
    [InlineData("debug", LogLevel.Debug)]
    [InlineData("INFO", LogLevel.Information)]
    [InlineData("warn", LogLevel.Warning)]
    [InlineData("error", LogLevel.Error)]
    public void ImageAndLogLevel(string level, LogLevel expected)
    {
        var options = new StartOptions(["a.jpg", "-log", level]);

        Assert.Equal("a.jpg", options.StartImageFile!.File.Name);
        Assert.Equal(expected, options.LogLevel);
    }

    [Fact]
    public void UnknownLogLevel_Throws()
    {
        var exc = Assert.Throws<OptionsException>(() => new StartOptions(["-log", "loud"]));

        Assert.Contains("loud", exc.Message);
    }

    [Fact]
    public void UnknownOption_ThrowsNamingItWithTheHelp()
    {
        // "-x" matches no option. The message must name it and carry the help, both the usage line
        // and the option line.
        var exc = Assert.Throws<OptionsException>(() => new StartOptions(["a.jpg", "-x"]));

        Assert.Contains("-x", exc.Message);
        Assert.Contains("PhotoSpeedy <image to show>", exc.Message);
        Assert.Contains("-log: sets the log level", exc.Message);
    }
}
