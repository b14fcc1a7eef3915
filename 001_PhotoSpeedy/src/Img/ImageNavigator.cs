/*
 * Navigates the images of one directory node and turns each move into a load through
 * ImageProvider. SetDirectoryNodeAsync rewires change notifications to the new node's iterator,
 * loads its current image and then hands the node to ImagePrefetcher. Forward, Backward, First and
 * Last move the iterator and load the image it lands on. A Current change raised by the iterator
 * forces a reload, while isLoading and imageLoading suppress repeated plain loads of the same
 * image.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using PhotoSpeedy.FileSystem;

namespace PhotoSpeedy.Img;

public class ImageNavigator
{
    private readonly ImageProvider imageProvider;
    private readonly ImagePrefetcher imagePrefetcher;
    private readonly ILogger<ImageNavigator> logger;

    private DirectoryNode? currentNode;

    private bool isLoading;

    private ImageFile? imageLoading;
    private CancellationTokenSource prefetchCts = new();

    public ImageNavigator(ImageProvider imageProvider, ImagePrefetcher imagePrefetcher, ILogger<ImageNavigator> logger)
    {
        this.logger = logger;
        this.imageProvider = imageProvider;
        this.imagePrefetcher = imagePrefetcher;

        // Each time the provider shows a new bitmap, the counter is refreshed from the node's
        // iterator, e.g. index 4 of 20 images becomes "5/20".
        imageProvider.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(imageProvider.CurrentImage))
            {
                imageProvider.SetImageIndex(currentNode!.ImageIterator.CurrentIndex, currentNode.ImageIterator.ImageFiles.Length);
            }
        };
    }

    public async Task SetDirectoryNodeAsync(DirectoryNode node)
    {
        if (currentNode != null)
        {
            currentNode.ImageIterator.PropertyChanged -= ImageIterator_PropertyChanged;
        }

        currentNode = node;
        currentNode.ImageIterator.PropertyChanged += ImageIterator_PropertyChanged;
        currentNode.ImageIterator.RefreshImages();

        await LoadAndPrefetchAsync();
    }

    private void ImageIterator_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // refresh: true bypasses the duplicate guard, so this load starts even while the same
        // image is still loading.
        if (e.PropertyName == nameof(ImageIterator.Current))
        {
            logger.LogDebug($"Load image {currentNode.ImageIterator.Current}");
            _ = LoadImageAsync(refresh: true); // Fire-and-forget for UI-responsiveness.
        }
    }

    public async Task ForwardAsync()
    {
        // While a preview load holds the provider's single-slot lock, IsReady is false, so
        // navigation requests arriving then are dropped, not queued.
        if (currentNode == null || !imageProvider.IsReady)
        {
            return;
        }

        currentNode.ImageIterator.MoveNext();
        await LoadImageAsync();
    }

    public async Task BackwardAsync()
    {
        if (currentNode == null || !imageProvider.IsReady)
        {
            return;
        }

        currentNode.ImageIterator.MovePrevious();
        await LoadImageAsync();
    }

    public async Task FirstAsync()
    {
        if (currentNode == null || !imageProvider.IsReady)
        {
            return;
        }

        currentNode.ImageIterator.MoveFirst();
        await LoadImageAsync();
    }

    public async Task LastAsync()
    {
        if (currentNode == null || !imageProvider.IsReady)
        {
            return;
        }

        currentNode.ImageIterator.MoveLast();
        await LoadImageAsync();
    }

    private async Task LoadAndPrefetchAsync()
    {
        if (currentNode == null)
        {
            return;
        }

        prefetchCts.Cancel();
        prefetchCts = new CancellationTokenSource();
        await LoadImageAsync();

        // Preload previews of all near directories
        imagePrefetcher.StartPrefetch(currentNode);
    }

    private async Task LoadImageAsync(bool refresh = false)
    {
        // The selection flag is updated before the guard so it follows the iterator even when the
        // load itself is skipped.
        imageProvider.UpdateImageMetadata(currentNode!.ImageIterator.Current);

        // Prevent loading the same image again
        if (isLoading && !refresh && imageLoading == currentNode.ImageIterator.Current)
        {
            return;
        }

        isLoading = true;
        imageLoading = currentNode.ImageIterator.Current;

        try
        {
            // Load preview and start loading the full image 

            await imageProvider.LoadImageAsync(currentNode.ImageIterator.Current);

            // Preload full images of next and previous image in the current directory

            await imageProvider.PrefetchFullImageAsync(currentNode.ImageIterator.Next);
            await imageProvider.PrefetchFullImageAsync(currentNode.ImageIterator.Previous);
        }
        finally
        {
            // Resetting in finally keeps a failed or cancelled load from blocking later loads.
            isLoading = false;
        }
    }
}
