/*
 * Prefetches previews for the directories on the same tree level as a given node on a background
 * task. StartPrefetch cancels the previous run, moves the Directory change subscription to the new
 * node and starts PrefetchAsync. PrefetchAsync walks the sibling directories outward from the
 * start node and, within each one, its images outward from that directory's current index.
 * CancelPrefetch or a later StartPrefetch stops the walk through the shared token.
 */
using PhotoSpeedy.FileSystem;
using Microsoft.Extensions.Logging;
using System.ComponentModel;

namespace PhotoSpeedy.Img;

public class ImagePrefetcher(ImageProvider imageProvider, DirectoryService directoryService, ILogger<ImagePrefetcher> logger)
{
    private readonly DirectoryService directoryService = directoryService;
    private readonly ImageProvider imageProvider = imageProvider;
    private readonly ILogger<ImagePrefetcher> logger = logger;

    private Task? runningTask;
    private CancellationTokenSource cts = new();
    private DirectoryNode? currentNode;

    public void StartPrefetch(DirectoryNode currentNode)
    {
        cts.Cancel();
        cts.Dispose();

        if (this.currentNode != null)
        {
            this.currentNode.PropertyChanged -= CurrentNode_PropertyChanged;
        }

        this.currentNode = currentNode;
        this.currentNode.PropertyChanged += CurrentNode_PropertyChanged;

        cts = new CancellationTokenSource();
        var token = cts.Token;
        runningTask = Task.Run(() => PrefetchAsync(currentNode, token), token);
    }

    private void CurrentNode_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A Directory change on the watched node restarts the whole walk from that node.
        if (e.PropertyName == nameof(DirectoryNode.Directory))
        {
            StartPrefetch(currentNode!);
        }
    }

    public void CancelPrefetch()
    {
        cts.Cancel();
    }

    public async Task WaitForCompletionAsync()
    {
        if (runningTask != null)
        {
            try
            {
                await runningTask;
            }
            catch (OperationCanceledException)
            {
                // Task was cancelled
            }
        }
    }

    private async Task PrefetchAsync(DirectoryNode startNode, CancellationToken token)
    {
        var sameLevelNodes = GetSameLevelNodes(startNode);
        var prefetchIterator = new PrefetchList<DirectoryNode>(sameLevelNodes, startNode);

        foreach (var node in prefetchIterator.SlalomEnumerate())
        {
            token.ThrowIfCancellationRequested();

            // Prepare an ordered list of all images with the current one first.
            var imagePrefetchIterator = new PrefetchList<ImageFile>(node.ImageIterator.ImageFiles, node.ImageIterator.CurrentIndex);

            token.ThrowIfCancellationRequested();
            try
            {
                // The start directory is prefetched without pause, other directories with 2000 ms
                // after each newly loaded preview; progress shows only while the walked node is
                // still the last one passed to StartPrefetch.
                await imageProvider.PrefetchPreviewsAsync(imagePrefetchIterator, node == startNode ? 0 : 2000, () => node == currentNode, token);
            }
            catch (Exception e)
            {
                // Errors, including cancellation, end only the current directory; the check at the
                // top of the next pass then ends the walk if it was cancelled.
                logger.LogDebug($"Error in PrefetchAsync: {e.Message}");
            }
        }
    }

    private DirectoryNode[] GetSameLevelNodes(DirectoryNode node)
    {
        var parentNode = directoryService.DirectoryTree.GetParentOf(node);
        // Without a parent, the whole DirectoryTree enumeration serves as the sibling list.
        return parentNode != null ? parentNode.Children.ToArray() : directoryService.DirectoryTree.ToArray();
    }
}
