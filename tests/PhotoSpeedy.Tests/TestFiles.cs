using System.Runtime.CompilerServices;
using ImageMagick;

namespace PhotoSpeedy.Tests;

/// <summary>
/// Points the settings and the preview cache at a temp folder before any test runs, and makes the
/// test pictures.
/// </summary>
public static class TestFiles
{
    public static readonly string Root = Directory.CreateTempSubdirectory("photospeedy-tests-").FullName;

    [ModuleInitializer]
    internal static void SetUserFolders()
    {
        // GetFolderPath gives these only where they exist.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Root, "config")).FullName);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "data")).FullName);
    }

    public static DirectoryInfo NewFolder() => Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString()));

    /// <summary>
    /// A JPEG of noise, so that its quality tells in its size; with an EXIF date where given.
    /// </summary>
    public static FileInfo Picture(DirectoryInfo folder, string name, int width = 64, int height = 48, string? dateTaken = null)
    {
        using var image = new MagickImage("plasma:", (uint)width, (uint)height);
        if (dateTaken != null)
        {
            var profile = new ExifProfile();
            profile.SetValue(ExifTag.DateTimeOriginal, dateTaken);
            image.SetProfile(profile);
        }
        var file = new FileInfo(Path.Combine(folder.FullName, name));
        image.Write(file, MagickFormat.Jpeg);
        return file;
    }
}
