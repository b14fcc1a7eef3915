/*
 * Moves the app between directory nodes. Each public entry runs its work through a SettlingTimer.
 * ChangeNodeAsync uses nodeTimer, while SelectDirectoryAsync and SelectImageAsync share
 * directoryTimer. All three end in ChangeNodeAsync_, which sets DirectoryService.CurrentNode,
 * optionally selects the node and awaits NodeSelectedAsync, then hands the node to ImageNavigator.
 */
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Img;
using PhotoSpeedy.Util;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PhotoSpeedy.Coordination;

/*
 * The AppCoordinator changes the current DirectoryNode in response to events,
 * user input, etc.
 * 
 * The state change logic is encapsulated here.
 */
public class AppCoordinator
{
    readonly DirectoryService _directoryService;
    readonly ImageNavigator _imageNavigator;
    readonly ILogger<AppCoordinator> _logger;
    readonly SettlingTimer nodeTimer;
    readonly SettlingTimer directoryTimer;
    /// <summary>
    /// Settling time shared by both timers.
    /// </summary>
    static readonly TimeSpan settlingTime = TimeSpan.FromMilliseconds(200);

    public AppCoordinator(
        DirectoryService directoryService,
        ImageNavigator imageNavigator,
        ILogger<AppCoordinator> logger)
    {
        _directoryService = directoryService;
        _imageNavigator = imageNavigator;
        _logger = logger;
        nodeTimer = new SettlingTimer(settlingTime);
        directoryTimer = new SettlingTimer(settlingTime);
    }

    /// <summary>
    /// Awaited only when selectNode is true. With several handlers, Invoke returns only the last
    /// handler's task, so only that one is awaited.
    /// </summary>
    public event Func<DirectoryNode, Task>? NodeSelectedAsync;

    public async Task ChangeNodeAsync(DirectoryNode node, bool selectNode, CancellationToken cancellationToken)
    {
        await nodeTimer.DoWhenSettledAsync(async () =>
        {
            await ChangeNodeAsync_(node, selectNode, cancellationToken);
        });
    }


    public async Task SelectDirectoryAsync(DirectoryInfo directory, CancellationToken cancellationToken)
    {
        await directoryTimer.DoWhenSettledAsync(async () =>
        {
            Stopwatch sw = new Stopwatch("ExpandToDirectoryAsync", _logger);
            var node = (await _directoryService.ExpandToDirectoryAsync(directory.FullName, cancellationToken))
                ?.LastOrDefault();
            sw.Lap();

            /*
             * ExpandToDirectoryAsync may return several nodes.
             * The last one is the one we select.
             */
            if (node != null)
            {
                Stopwatch sw1 = new Stopwatch("SelectNodeAsync_");
                await ChangeNodeAsync_(node, true, cancellationToken);
                sw1.Lap();
            }
        });
    }
    /// <summary>
    /// Resolves the image's folder to a node and does nothing if no node is found.
    /// </summary>
    public async Task SelectImageAsync(ImageFile imageFile, CancellationToken cancellationToken)
    {
        await directoryTimer.DoWhenSettledAsync(async () =>
        {
            var node = (await _directoryService.ExpandToDirectoryAsync(imageFile.File.Directory.FullName!, cancellationToken))
                ?.LastOrDefault();
            if (node != null)
            {
                // Moves the iterator onto the image before switching, so the navigator receives a
                // node already positioned on that file.
                node.ImageIterator.Move(imageFile);
                await ChangeNodeAsync_(node, selectNode: true, cancellationToken);
            }
        });
    }

    private async Task ChangeNodeAsync_(DirectoryNode node, bool selectNode, CancellationToken cancellationToken)
    {
        // Set first, so NodeSelectedAsync handlers and the navigator that read
        // DirectoryService.CurrentNode see the new node.
        _directoryService.CurrentNode = node;
        if (selectNode)
        {
            node.IsSelected = true;  // if we're updating after watchers, the node is already selected (it is generating the events!)
            await NodeSelectedAsync.Invoke(node);
        }
        // Runs whether or not selectNode is true, after any NodeSelectedAsync handler has
        // finished.
        await _imageNavigator.SetDirectoryNodeAsync(node);
    }

}
