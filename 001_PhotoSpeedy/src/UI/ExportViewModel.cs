/*
 * Export copies each picture of ExportImagesFiles into the export folder as a JPEG. The run goes
 * one picture at a time on a worker thread, with an optional resize to a set width and a quality
 * taken from QualityChoices. The path, width, size option and quality index are read from and
 * written straight to AppSettings through the properties. The folder name and the list of pictures
 * live only in this view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ImageMagick;
using PhotoSpeedy.Img;
using PhotoSpeedy.Properties;
using PhotoSpeedy.Settings;
using Sofa.Util.IO;

namespace PhotoSpeedy.UI;

/// <summary>
/// Exports pictures as JPEG into ExportPath/ExportFolderName, at their own size or at a width of
/// one's own. The options are kept in AppSettings, which is saved at exit.
/// </summary>
public partial class ExportViewModel(AppSettings appSettings) : ObservableObject
{
    public enum SizeOption
    {
        Original,
        Custom,
    }

    public record QualityChoice(string Name, int Quality);

    [ObservableProperty]
    private string exportFolderName = "";

    [ObservableProperty]
    private ImageFile[] exportImagesFiles = [];

    [ObservableProperty]
    private double exportProgress;

    /// <summary>
    /// AppSettings stores an index into this list, not a quality value, so the order here fixes
    /// what a saved index means.
    /// </summary>
    public IReadOnlyList<QualityChoice> QualityChoices { get; } =
    [
        new(Resources.ExportQualityLow, 50),
        new(Resources.ExportQualityMedium, 70),
        new(Resources.ExportQualityHigh, 85),
        new(Resources.ExportQualityVeryHigh, 95),
    ];

    public string ExportPath
    {
        get => appSettings.ExportPath;
        // This SetProperty overload writes into the settings object and raises PropertyChanged
        // only when the value differs from the current one.
        set => SetProperty(appSettings.ExportPath, value, appSettings, (settings, path) => settings.ExportPath = path);
    }

    public int ExportResizeWidth
    {
        get => appSettings.ExportResizeWidth;
        set => SetProperty(appSettings.ExportResizeWidth, value, appSettings, (settings, width) => settings.ExportResizeWidth = width);
    }

    public SizeOption ExportSizeOption
    {
        get => appSettings.ExportSizeOption;
        set => SetProperty(appSettings.ExportSizeOption, value, appSettings, (settings, option) => settings.ExportSizeOption = option);
    }

    public int ExportQualityIndex
    {
        get => appSettings.ExportQualityIndex;
        set => SetProperty(appSettings.ExportQualityIndex, value, appSettings, (settings, index) => settings.ExportQualityIndex = index);
    }

    /// <summary>
    /// Built anew on each read from the current path and folder name, so it always follows the
    /// latest entries.
    /// </summary>
    public DirectoryInfo ExportDirectory => new DirectoryInfo(ExportPath).SubDirectory(ExportFolderName);

    /// <summary>
    /// ExportCommand runs it, ExportCancelCommand stops it after the picture in work.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task Export(CancellationToken cancellationToken)
    {
        var directory = ExportDirectory.CreateIfNotExists();
        // A width of 0 tells ExportImage to keep the picture's own size.
        var width = ExportSizeOption == SizeOption.Custom ? ExportResizeWidth : 0;
        var quality = QualityChoices[ExportQualityIndex].Quality;
        // Read once, so a new list set while the export runs does not change the run in progress.
        var imageFiles = ExportImagesFiles;
        ExportProgress = 0;
        try
        {
            for (int i = 0; i < imageFiles.Length; i++)
            {
                var imageFile = imageFiles[i];
                // The token only stops the next picture from starting. A picture already being
                // encoded is finished, and then the await throws OperationCanceledException.
                await Task.Run(() => ExportImage(imageFile, directory, width, quality), cancellationToken);
                // With 4 pictures, the third sets 3 * 100.0 / 4 = 75. An empty list skips the loop
                // and leaves the progress at 0.
                ExportProgress = (i + 1) * 100.0 / imageFiles.Length;
            }
        }
        catch (OperationCanceledException)
        {
            // Stopped by ExportCancelCommand; the pictures exported so far stay.
        }
    }

    private static void ExportImage(ImageFile imageFile, DirectoryInfo directory, int width, int quality)
    {
        using var image = new MagickImage(imageFile.File);
        if (width > 0)
        {
            // A height of 0 keeps the proportions.
            image.Resize((uint)width, 0);
        }
        image.Quality = (uint)quality;
        // The output keeps the source's base name with a .jpg extension, so a.png and a.jpg map to
        // the same output name.
        image.Write(directory.File(Path.ChangeExtension(imageFile.File.Name, ".jpg")), MagickFormat.Jpeg);
    }
}
