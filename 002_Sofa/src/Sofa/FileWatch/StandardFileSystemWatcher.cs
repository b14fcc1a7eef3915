using Sofa.FileWatch.Util;

namespace Sofa.FileWatch;

/// <summary>
/// Combines one FileSystemWatcher per notify flag into a single set of events. Subscribers see one
/// stream, and sender is always the inner watcher that fired.
/// </summary>
public class StandardFileSystemWatcher : IDisposable
{
    public bool EnableRaisingEvents
    {
        // Only the first watcher is read because the setter always sets all of them together.
        // After Dispose the list is empty, and First throws.
        get => fileWatchers.First().EnableRaisingEvents;
        set => fileWatchers.ForEach((fileWatcher) =>
            fileWatcher.EnableRaisingEvents = value
        );
    }

    public DirectoryInfo WorkingDirectory { get; }
    public event FileSystemEventHandler? Deleted;
    public event FileSystemEventHandler? Created;
    public event FileSystemEventHandler? Changed;
    public event RenamedEventHandler? Renamed;

    private readonly List<FileSystemWatcher> fileWatchers = new();

    public StandardFileSystemWatcher(
      DirectoryInfo workingDirectory,
      bool includeSubdirectories
    )
      : this(
          workingDirectory,
          "*.*",
          includeSubdirectories
      ) { }

    public StandardFileSystemWatcher(
        DirectoryInfo workingDirectory,
        string filter,
        bool includeSubdirectories
    )
    {
        // Three flags here give three separate watchers.
        var notifyFilters = NotifyFilters.FileName |
                            NotifyFilters.DirectoryName |
                            NotifyFilters.LastWrite;

        foreach (
            NotifyFilters notifyFilter in SeparateFilters(notifyFilters)
        )
        {
            // The FileSystemWatcher constructor throws when the directory does not exist.
            FileSystemWatcher watcher = new(workingDirectory.FullName, filter)
            {
                NotifyFilter = notifyFilter
            };
            // The event is looked up when a change fires, so subscribers added after construction
            // still receive it.
            watcher.Created += (sender, e) => Created?.Invoke(sender, e);
            watcher.Changed += (sender, e) => Changed?.Invoke(sender, e);
            watcher.Deleted += (sender, e) => Deleted?.Invoke(sender, e);
            watcher.Renamed += (sender, e) => Renamed?.Invoke(sender, e);
            watcher.IncludeSubdirectories = includeSubdirectories;
            fileWatchers.Add(watcher);
        }

        WorkingDirectory = workingDirectory;
    }

    private bool disposed = false;

    ~StandardFileSystemWatcher()
    {
        Dispose(false);
    }

    /// <summary>
    /// Yields each single flag set in the mask, in enum order. For example,
    /// FileName|DirectoryName|LastWrite yields those three flags.
    /// </summary>
    private IEnumerable<NotifyFilters> SeparateFilters(
        NotifyFilters notifyFilters
    )
    {
        foreach (
            NotifyFilters notifyFilter in
            Enum.GetValues(typeof(NotifyFilters))
        )
        {
            if (notifyFilters.HasFlag(notifyFilter))
            {
                yield return notifyFilter;
            }
        }
    }

    // Implement IDisposable.
    // Do not make this method virtual.
    // A derived class should not be able to override this method.
    public void Dispose()
    {
        Dispose(true);
        // Take yourself off the finalization queue
        // to prevent finalization code for this object
        // from executing a second time.
        GC.SuppressFinalize(this);
    }

    // Dispose(bool disposing) executes in two distinct scenarios.
    // If disposing equals true,
    // the method has been called directly or indirectly by a user's code.
    protected virtual void Dispose(bool disposing)
    {
        // Check to see if Dispose has already been called.
        if (disposed)
            return;

        // This is set first so that a repeated call returns early.
        disposed = true;

        // If disposing equals true, dispose all managed resources.
        if (disposing)
        {
            // The finalizer path skips this because the watchers may already have been finalized.
            foreach (FileSystemWatcher fileWatcher in fileWatchers)
            {
                // Events are stopped before each watcher is disposed.
                fileWatcher.EnableRaisingEvents = false;
                fileWatcher.Dispose();
            }

            fileWatchers.Clear();
        }
    }
}
