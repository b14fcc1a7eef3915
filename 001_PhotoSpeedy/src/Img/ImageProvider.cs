/*
 * Publishes the shown image as bindable properties: bitmap, file name, info text, selection flag,
 * position counter and prefetch progress. LoadImageAsync cancels the previous image's work through
 * the shared cts. It then either shows the full image directly or shows a preview under a
 * single-slot lock and starts the full image in the background. PrefetchFullImageAsync uses the
 * same cts, so neighbour prefetches stop when the next image is requested. PrefetchPreviewsAsync
 * is driven by ImagePrefetcher for whole directories.
 */
using PhotoSpeedy.Util;
using Microsoft.Extensions.Logging;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PhotoSpeedy.Img;

public partial class ImageProvider : ObservableObject
{
    [ObservableProperty]
    private BitmapSource? currentImage;

    [ObservableProperty]
    private bool currentImageSelected;

    [ObservableProperty]
    private string currentFileName;

    [ObservableProperty]
    private string currentImageInfo;

    [ObservableProperty]
    private string progressText;

    [ObservableProperty]
    private double progressValue;

    [ObservableProperty]
    private bool isProgressVisible;

    private int imageIndex;
    private int noOfImages;

    private readonly ImageLoader imageLoader;
    private readonly ILogger<ImageProvider> logger;
    private readonly AutoReleaseSemaphoreSlim previewLock;
    private const int fullImageLoadDelayMs = 50;
    private CancellationTokenSource cts = new();

    private readonly ElapsedTimer loadTimer;
    
    /// <summary>
    /// Holds the showProgress callback of the last finished PrefetchPreviewsAsync run; the initial
    /// value means no earlier run displayed progress.
    /// </summary>
    private Func<bool> lastShowProgress = () => false;

    public ImageProvider(ImageLoader imageLoader, ILogger<ImageProvider> logger)
    {
        this.imageLoader = imageLoader;
        this.logger = logger;
        previewLock = new AutoReleaseSemaphoreSlim(1, 1, releaseTimeoutMs: 5000);
        loadTimer = new ElapsedTimer(TimeSpan.FromMilliseconds(200));
    }

    public string CurrentImageNo
        => imageIndex < 0 || noOfImages <= 0 ? "" : $"{imageIndex + 1}/{noOfImages}";

    public void SetImageIndex(int imageIndex, int noOfImages)
    {
        this.imageIndex = imageIndex;
        this.noOfImages = noOfImages;

        OnPropertyChanged(nameof(CurrentImageNo));
    }

    public bool IsReady
        => previewLock.CurrentCount > 0;

    public async Task LoadImageAsync(ImageFile imageFile)
    {
        // Prioritize only this image task over previous image tasks.
        {
            var oldCts = cts;
            // Cancelling before replacing stops the old image's preview, background full load and
            // neighbour prefetches, which all hold tokens of the old source.
            oldCts.Cancel();
            cts = new CancellationTokenSource();
            oldCts.Dispose();
        }
        CancellationToken cancellationToken = cts.Token;

        // Attempt to load the full image only if a preview for the previous image has been loaded sufficiently long
        bool loadedFullImage = loadTimer.Elapsed && await TryLoadFullImageAsync(imageFile, cancellationToken);
        if (loadedFullImage)
        {
            return;
        }

        // Load preview to keep the GUI responsive whilst full images are being loaded
        await LoadPreviewAsync(imageFile, cancellationToken);

        // Load the full image only in llthe background so
        // at loading of a new preview the app won't block on slow
        // full-image-load or full-image-decompress operations of the previous image.
        LoadFullImageAsync(imageFile, cancellationToken); // purposely not awaited
    }

    public void UpdateImageMetadata(ImageFile? imageFile)
    {
        if (imageFile == null)
        {
            CurrentImageSelected = false;
            return;
        }

        CurrentImageSelected = imageFile.IsSelected;
    }

    private async Task LoadPreviewAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        // Ensure that only one image preview is being loaded at the same time.
        // After all, the file system device may not be available to do multiple tasks.
        // Wait max 5 sec (is there a use case in which this might block the app too long?)
        {
            // A false result, such as the lock not being acquired, skips loading and leaves the
            // previous image on screen.
            var success = await previewLock.WaitAsync(cancellationToken);
            if (!success)
            {
                logger.LogWarning("ImageProvider: previewLock could not be acquired.");
                return;
            }
        }

        try
        {
            // Handle empty directories
            if (imageFile == null)
            {
                CurrentImage = null;
                CurrentFileName = null!;
                CurrentImageInfo = null!;
                return;
            }

            var preview = await imageLoader.LoadPreviewAsync(imageFile, cancel: cancellationToken);

            // A cancelled request must not overwrite an image that a newer request may already
            // have shown.
            if (preview != null && !cancellationToken.IsCancellationRequested)
            {
                CurrentImage = await preview.GetBitmapAsync(cancellationToken);
                CurrentFileName = preview.Name;
                CurrentImageInfo = preview.ImageInfoString;
            }
        }
        finally
        {
            previewLock.Release();
        }
    }

    private async Task<bool> TryLoadFullImageAsync(ImageFile? imageFile, CancellationToken cancellationToken)
    {
        if (imageFile == null)
        {
            return false;
        }

        try
        {
            var (found, full) = await imageLoader.TryLoadFullImageAsync(imageFile, cancellationToken);
            if (full != null && !cancellationToken.IsCancellationRequested)
            {
                CurrentImage = await full.GetBitmapAsync(cancellationToken);
                CurrentFileName = full.Name;
                CurrentImageInfo = full.ImageInfoString;
            }

            // found, not whether a bitmap was shown, decides whether LoadImageAsync skips the
            // preview path.
            return found;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception ex)
        {
            logger.LogDebug($"Error while trying to load full image {imageFile}: {ex}");
            return false;
        }
    }

    private async Task LoadFullImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        if (imageFile == null)
        {
            return;
        }

        try
        {
            // The short delay lets a quick following navigation cancel this load before any file
            // work starts.
            await Task.Delay(fullImageLoadDelayMs, cancellationToken);

            var full = await imageLoader.LoadFullImageAsync(imageFile, cancel: cancellationToken);
            if (full != null && !cancellationToken.IsCancellationRequested)
            {
                CurrentImage = await full.GetBitmapAsync(cancellationToken);
                CurrentFileName = full.Name;
                CurrentImageInfo = full.ImageInfoString;
            }
        }
        catch (OperationCanceledException)
        {
            // Ignore
        }
        catch (Exception ex)
        {
            logger.LogDebug($"Error while loading full image {imageFile}: {ex}");
        }
    }

    public async Task PrefetchPreviewsAsync(PrefetchList<ImageFile> images, int millisecondsDelay, Func<bool> showProgress, CancellationToken token)
    {
        try
        {
            // i counts every enumerated image, including those skipped because a preview already
            // exists, so progress reflects position in the list.
            var i = -1;

            foreach (var imageFile in images.SlalomEnumerate())
            {
                i++;
                token.ThrowIfCancellationRequested();

                if (!imageFile.File.Exists)
                {
                    // A missing file ends the run for the whole list, not just this image; the
                    // finally block still runs.
                    return;
                }

                if (!await imageLoader.PreviewAvailableAsync(imageFile, token))
                {
                    DispatcherHelper.Invoke(() =>
                    {
                        if (showProgress())
                        {
                            IsProgressVisible = true;
                            // Example: i = 2 with 10 images gives a value of 30.0 and the text
                            // "Prefetching image 3 of 10".
                            ProgressValue = (i + 1) * 100.0 / images.Length;
                            ProgressText = $"Prefetching image {i + 1} of {images.Length}";
                        }
                    });

                    logger.LogDebug($"Prefetching image {i + 1} of {images.Length}: {imageFile.File.Name} ({millisecondsDelay})");
                    await imageLoader.LoadPreviewAsync(imageFile, cancel: token);
                    // The delay follows only newly loaded previews, so already cached images are
                    // passed without waiting.
                    await Task.Delay(millisecondsDelay, token);
                }
            }
        }
        finally
        {
            DispatcherHelper.Invoke(() =>
            {
                // Hides the progress when this run displayed it, or when the previous run did not.
                if (showProgress() || !lastShowProgress.Invoke())
                {
                    IsProgressVisible = false;
                }
            });
            lastShowProgress = showProgress;
        }
    }

    public async Task PrefetchFullImageAsync(ImageFile imageFile)
    {
        if (imageFile == null)
        {
            return;
        }

        // cts is read when the call starts, so the next LoadImageAsync cancels this prefetch and
        // the delay then throws OperationCanceledException to the caller.
        await Task.Delay(200, cts.Token); // Prioritize current image
        await imageLoader.LoadFullImageAsync(imageFile, cancel: cts.Token);
    }
}
