/*
 * Collects raw file system events from a StandardFileSystemWatcher in a thread-safe queue and
 * later turns them into settled change events. The inner handlers only count and enqueue. Nothing
 * is raised until a caller invokes HandleSettledFiles, which passes the queue and a settle time to
 * ChangedFilesList, lets FileChangeFilter subscribers drop each result, and then raises Created,
 * Changed, Deleted or Moved.
 */
using System.Collections.Concurrent;
using Sofa.FileWatch.Optimizer;
using Sofa.Log;

namespace Sofa.FileWatch;

public class SettledFileWatcher
{
    private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
    private readonly ChangedFilesList changedFiles;
    public event EventHandler<FileChangeFilter>? FileChangeFilter;

    /// <summary>
    /// True while raw events still wait in the queue or ChangedFilesList reports pending entries of
    /// its own.
    /// </summary>
    public bool EventsPending => !fileEvents.IsEmpty || changedFiles.EventsPending;
    public string? Name { get; set; }

    /// <summary>
    /// Gives an empty prefix when Name is unset, so log lines then begin directly with "Settled".
    /// </summary>
    private string NamePrefix => Name == null ? "" : Name + ": ";
    public StandardFileSystemWatcher FileWatcher { get; }

    // ReSharper disable once CommentTypo
    // While files are settling fileWatcher events are queued
    private readonly ConcurrentQueue<FileSystemEvent> fileEvents = new();

    public SettledFileWatcher(
        StandardFileSystemWatcher fileWatcher,
        IFileEventsOptimizer? optimizer = null
    )
    {
        FileWatcher = fileWatcher;
        // Without an optimizer, a DuplicatesRemover is used; the queued events are only read when
        // HandleSettledFiles or ShowUnprocessedFileEvents hands the queue over.
        changedFiles = new ChangedFilesList(optimizer ?? new DuplicatesRemover(true));
        fileWatcher.Created += (_, args) =>
        {
            Interlocked.Increment(ref detected);
            fileEvents.Enqueue(new FileSystemEvent(args));
        };
        fileWatcher.Changed += (_, args) =>
        {
            Interlocked.Increment(ref detected);
            fileEvents.Enqueue(new FileSystemEvent(args));
        };
        fileWatcher.Deleted += (_, args) =>
        {
            Interlocked.Increment(ref detected);
            fileEvents.Enqueue(new FileSystemEvent(args));
        };
        fileWatcher.Renamed += (_, args) =>
        {
            Interlocked.Increment(ref detected);
            fileEvents.Enqueue(new FileSystemEvent(args));
        };
    }

    // ReSharper disable once EventNeverSubscribedTo.Global
    public event EventHandler<ChangedFileEvent> Created = (_, _) => { };

    // ReSharper disable once EventNeverSubscribedTo.Global
    public event EventHandler<ChangedFileEvent> Changed = (_, _) => { };

    // ReSharper disable once EventNeverSubscribedTo.Global
    public event EventHandler<ChangedFileEvent> Moved = (_, _) => { };

    // ReSharper disable once EventNeverSubscribedTo.Global
    public event EventHandler<ChangedFileEvent> Deleted = (_, _) => { };
    private int detected;
    // The inner watchers raise events on their own threads, so it is counted atomically.
    public int Detected => detected;

    /// <summary>
    /// All subscribers share one FileChangeFilter object, so the result is whatever Process holds
    /// after the last handler ran. With no subscribers, Process keeps its initial value.
    /// </summary>
    private bool FilterRejects(ChangedFileEvent fileEvent)
    {
        FileChangeFilter e = new(fileEvent);
        FileChangeFilter?.Invoke(this, e);
        return !e.Process;
    }

    public void HandleSettledFiles(int settleTimeMs)
    {
        foreach (
            ChangedFileEvent changedFile in changedFiles.GetRemoveSettledFiles(
                fileEvents,
                settleTimeMs
            )
        )
        {
            if (FilterRejects(changedFile))
            {
                continue;
            }
            // RefreshType runs only after filtering, so filters see the type as it was before the
            // refresh. The refreshed ChangeType then picks both the log format and the event
            // raised.
            changedFile.RefreshType();
            if (changedFile.ChangeType == ChangeType.Moved)
            {
                logger.Debug(
                    $"{NamePrefix}Settled {changedFile.ChangeType} "
                        + $"{changedFile.FirstName} -> {changedFile.Name}"
                );
            }
            else
            {
                logger.Debug($"{NamePrefix}Settled {changedFile.ChangeType} {changedFile.Name}");
            }

            // These events start with empty delegates, so they can be invoked without a null check
            // when nobody subscribed.
            switch (changedFile.ChangeType)
            {
                case ChangeType.Created:
                    Created(this, changedFile);
                    break;
                case ChangeType.Changed:
                    Changed(this, changedFile);
                    break;
                case ChangeType.Deleted:
                    Deleted(this, changedFile);
                    break;
                case ChangeType.Moved:
                    Moved(this, changedFile);
                    break;
                // None and unknown types are still logged as settled but raise no event.
                case ChangeType.None:
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Uses the same queue and settle time as HandleSettledFiles; ChangedFilesList decides what is
    /// shown.
    /// </summary>
    public void ShowUnprocessedFileEvents(int settleTimeMs)
    {
        changedFiles.ShowUnprocessedFileEvents(fileEvents, settleTimeMs);
    }
}
