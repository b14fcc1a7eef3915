/*
 * Runs SettledFileWatcher over a real temp folder with a 300 ms settle time. It checks that each
 * created, changed, moved and deleted file arrives exactly once and no sooner than the settle time
 * after the change. Handlers queue each event with its arrival time, and ExpectAsync makes one
 * change and polls that queue.
 */
using System.Collections.Concurrent;
using Sofa.FileWatch;
using Sofa.FileWatch.Optimizer;
using Xunit;

namespace PhotoSpeedy.Tests.Sofa;

public class SettledFileWatcherTests : IDisposable
{
    const int settleTimeMs = 300;
    readonly DirectoryInfo dir = Directory.CreateTempSubdirectory("sofa-watch-");
    readonly CancellationTokenSource cts = new();
    /// <summary>
    /// A concurrent queue is used because the handlers run off the test's thread while the test
    /// polls.
    /// </summary>
    readonly ConcurrentQueue<(ChangeType Type, string Name, DateTime Arrived)> events = new();

    public void Dispose()
    {
        // Stops the periodic processing before the folder is deleted.
        cts.Cancel();
        dir.Delete(true);
    }

    [Fact]
    public async Task EachChangeArrivesOnceSettled()
    {
        using var fileWatcher = new StandardFileSystemWatcher(dir, includeSubdirectories: false);
        var watcher = new SettledFileWatcher(fileWatcher, new DuplicatesRemover(false));
        watcher.Created += (_, e) => events.Enqueue((ChangeType.Created, e.Name, DateTime.Now));
        watcher.Changed += (_, e) => events.Enqueue((ChangeType.Changed, e.Name, DateTime.Now));
        watcher.Moved += (_, e) => events.Enqueue((ChangeType.Moved, e.FirstName + ">" + e.Name, DateTime.Now));
        watcher.Deleted += (_, e) => events.Enqueue((ChangeType.Deleted, e.Name, DateTime.Now));
        new SettleTimer().SetSettleTime(settleTimeMs).PeriodicallyProcess(watcher).Run(cts.Token);
        // Events are turned on only once the handlers and the timer are set up.
        fileWatcher.EnableRaisingEvents = true;
        var file = Path.Combine(dir.FullName, "a.jpg");

        await ExpectAsync(ChangeType.Created, "a.jpg", () => File.WriteAllText(file, "a"));
        await ExpectAsync(ChangeType.Changed, "a.jpg", () => File.AppendAllText(file, "b"));
        await ExpectAsync(ChangeType.Moved, "a.jpg>b.jpg", () => File.Move(file, Path.Combine(dir.FullName, "b.jpg")));
        await ExpectAsync(ChangeType.Deleted, "b.jpg", () => File.Delete(Path.Combine(dir.FullName, "b.jpg")));
    }

    async Task ExpectAsync(ChangeType type, string name, Action change)
    {
        // Earlier changes settle first, so nothing of them is left to be taken for this one.
        await Task.Delay(2 * settleTimeMs);
        events.Clear();
        var changedAt = DateTime.Now;
        change();
        // Polls every 20 ms for up to 10 s; on timeout the Single below fails.
        var deadline = DateTime.Now.AddSeconds(10);
        while (!events.Any(e => e.Type == type && e.Name == name) && DateTime.Now < deadline)
        {
            await Task.Delay(20);
        }

        var arrived = Assert.Single(events, e => e.Type == type && e.Name == name).Arrived;
        // With the change at 0 ms, an arrival at 299 ms fails and an arrival at 300 ms or later
        // passes.
        Assert.True(arrived >= changedAt.AddMilliseconds(settleTimeMs), $"{type} arrived {arrived - changedAt} after the change");
    }
}
