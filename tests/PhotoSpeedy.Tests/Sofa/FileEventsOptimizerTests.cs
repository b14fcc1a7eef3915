/*
 * Tests the DuplicatesRemover and SequenceRemover optimizers, which rewrite a list of file events
 * in place. The events are made from FileSystemEventArgs for a folder that is never created, so no
 * disk is touched. Describe reduces each event to its type and file name.
 */
using Sofa.FileWatch;
using Sofa.FileWatch.Optimizer;
using Xunit;

namespace PhotoSpeedy.Tests.Sofa;

public class FileEventsOptimizerTests
{
    static readonly string dir = Path.Combine(Path.GetTempPath(), "no-such-folder-" + Guid.NewGuid());

    /// <summary>
    /// Giving an old name makes a rename event.
    /// </summary>
    static ChangedFileEvent Event(WatcherChangeTypes type, string name, string? oldName = null) =>
        new(new FileSystemEvent(oldName == null
            ? new FileSystemEventArgs(type, dir, name)
            : new RenamedEventArgs(type, dir, name, oldName)));

    static string[] Describe(List<ChangedFileEvent> events) =>
        events.Select(e => $"{e.ChangeType} {Path.GetFileName(e.FullPath)}").ToArray();

    [Fact]
    public void DuplicatesRemover_DropsRepeatsKeepsChangesOfKind()
    {
        var events = new List<ChangedFileEvent>
        {
            Event(WatcherChangeTypes.Changed, "a"), Event(WatcherChangeTypes.Changed, "a"),
            Event(WatcherChangeTypes.Deleted, "a"), Event(WatcherChangeTypes.Changed, "a"),
            Event(WatcherChangeTypes.Created, "b"),
        };

        // Only the repeated Changed right after the first is dropped; the Changed after Deleted
        // stays, and the order is kept.
        new DuplicatesRemover(false).Optimize(events);

        Assert.Equal(["Changed a", "Deleted a", "Changed a", "Created b"], Describe(events));
    }

    [Fact]
    public void DuplicatesRemover_TurnsCreatedIntoChangedWhenAsked()
    {
        var events = new List<ChangedFileEvent> { Event(WatcherChangeTypes.Created, "a"), Event(WatcherChangeTypes.Changed, "a") };

        new DuplicatesRemover(true).Optimize(events);

        Assert.Equal(["Changed a"], Describe(events));
    }

    [Fact]
    public void SequenceRemover_DropsCreatedThenDeleted_SplitsMove()
    {
        var events = new List<ChangedFileEvent>
        {
            Event(WatcherChangeTypes.Created, "tmp"), Event(WatcherChangeTypes.Changed, "tmp"), Event(WatcherChangeTypes.Deleted, "tmp"),
            Event(WatcherChangeTypes.Renamed, "new", "old"),
        };

        // tmp is created and then deleted within the batch, so it vanishes; the rename becomes a
        // delete of the old name and a change of the new one.
        new SequenceRemover(new DirectoryInfo(dir)).Optimize(events);

        Assert.Equal(["Deleted old", "Changed new"], Describe(events));
    }
}
