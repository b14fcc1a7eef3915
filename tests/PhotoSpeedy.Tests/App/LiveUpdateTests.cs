/*
 * Checks that file watchers bring pictures created, deleted or renamed in the current folder into
 * its DirectoryNode's image list. The constructor wires the real services with null loggers.
 * WatcherService is the exception: it gets a FakeLogger, whose records tell the test when watching
 * began. Each step changes one file, then polls up to 15 seconds for the expected names in order.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging.Testing;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Helpers;
using PhotoSpeedy.Img;
using Xunit;

namespace PhotoSpeedy.Tests.App;

public class LiveUpdateTests : IDisposable
{
    /// <summary>
    /// Dispose cancels its token, which ends the services' work after each test.
    /// </summary>
    readonly ShutdownHelper shutdownHelper = new();
    /// <summary>
    /// Its collector is read by the test to learn that StartWatching was logged.
    /// </summary>
    readonly FakeLogger<WatcherService> watcherLogger = new();
    readonly WatcherService watcherService;
    readonly DirectoryService directoryService = new(NullLogger<DirectoryService>.Instance);

    public LiveUpdateTests()
    {
        // Joined as the app's container joins them.
        watcherService = new WatcherService(shutdownHelper, watcherLogger);
        var metadataStore = new ImageMetadataStore(NullLogger<ImageMetadataStore>.Instance);
        var imageProvider = new ImageProvider(new ImageLoader(new ImageMemoryCache(metadataStore), new ImageFileCache(metadataStore)),
            NullLogger<ImageProvider>.Instance);
        var imageNavigator = new ImageNavigator(imageProvider,
            new ImagePrefetcher(imageProvider, directoryService, NullLogger<ImagePrefetcher>.Instance), NullLogger<ImageNavigator>.Instance);
        var appCoordinator = new AppCoordinator(directoryService, imageNavigator, NullLogger<AppCoordinator>.Instance);
        // Only constructed. The test relies on the constructor joining the directory service,
        // watchers and coordinator.
        _ = new DirectoryWatchers(directoryService, watcherService, appCoordinator);
    }

    public void Dispose()
    {
        shutdownHelper.ShutdownCts.Cancel();
        watcherService.Dispose();
    }

    [Fact]
    public async Task PicturesCreatedDeletedAndRenamed_ReachTheCurrentFolder()
    {
        var folder = TestFiles.NewFolder();
        File.WriteAllText(Path.Combine(folder.FullName, "a.jpg"), "");
        File.WriteAllText(Path.Combine(folder.FullName, "b.jpg"), "");
        var node = directoryService.CreateDirectoryNode(folder);
        directoryService.DirectoryTree.Add(node);
        directoryService.CurrentNode = node;
        // The iterator has read the folder once, so any later change can only come from the
        // watchers.
        Assert.Equal(2, node.ImageIterator.ImageFiles.Length); // read now, so only the watchers tell it of changes
        // The watchers are refreshed once the tree's changes have settled. The service logs the start
        // just before it enables the watcher, which nothing shows, so a short margin follows.
        await WaitUntilAsync(() => watcherLogger.Collector.GetSnapshot().Any(record => record.Message.StartsWith("StartWatching")));
        await Task.Delay(500);

        // Each expected list is compared as a sequence, so the names must arrive in this order:
        // the new file last, then the renamed "d.jpg" after "c.jpg".
        File.WriteAllText(Path.Combine(folder.FullName, "c.jpg"), "");
        await WaitForAsync(node, ["a.jpg", "b.jpg", "c.jpg"]);
        File.Delete(Path.Combine(folder.FullName, "a.jpg"));
        await WaitForAsync(node, ["b.jpg", "c.jpg"]);
        File.Move(Path.Combine(folder.FullName, "b.jpg"), Path.Combine(folder.FullName, "d.jpg"));
        await WaitForAsync(node, ["c.jpg", "d.jpg"]);
    }

    /// <summary>
    /// Polls, then asserts, so a timeout fails showing the names actually present.
    /// </summary>
    static async Task WaitForAsync(DirectoryNode node, string[] names)
    {
        string[] Names() => node.ImageIterator.ImageFiles.Select(file => file.File.Name).ToArray();
        await WaitUntilAsync(() => Names().SequenceEqual(names));
        Assert.Equal(names, Names());
    }

    /// <summary>
    /// Returns at the deadline without failing. Callers must assert afterwards. Checking every 50
    /// ms for 15 seconds gives about 300 tries.
    /// </summary>
    static async Task WaitUntilAsync(Func<bool> condition)
    {
        var deadline = DateTime.Now.AddSeconds(15);
        while (!condition() && DateTime.Now < deadline)
        {
            await Task.Delay(50);
        }
    }
}
