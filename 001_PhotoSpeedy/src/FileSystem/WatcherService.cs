using Microsoft.Extensions.Logging;
using Sofa.FileWatch.Optimizer;
using Sofa.FileWatch;
using PhotoSpeedy.Helpers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using System;

namespace PhotoSpeedy.FileSystem {
    public class WatcherService : IDisposable {

        #region Static Fields
        #endregion // Static Fields

        #region Static Methods




        #endregion // Static Methods

        #region Fields

        private readonly ILogger<WatcherService> logger;
        private bool disposed = false;
        private readonly ConcurrentDictionary<string, SettledFileWatcher> activeWatchers =
            new(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> keepAlivePaths = [];

        #endregion // Fields






        #region Events

        public event EventHandler<ChangedFileEvent> Created = static delegate { };
        public event EventHandler<ChangedFileEvent> Changed = static delegate { };
        public event EventHandler<ChangedFileEvent> Moved = static delegate { };
        public event EventHandler<ChangedFileEvent> Deleted = static delegate { };

        #endregion // Events

        #region Constructors

        public WatcherService(ShutdownHelper shutdownHelper, ILogger<WatcherService> logger) {
            this.logger = logger;


            var cleanupFilesDebouncer =
                new SettleTimer().SetSettleTime(1000).PeriodicallyProcess(activeWatchers.Select(keyValPair => keyValPair.Value));
            cleanupFilesDebouncer.Run(shutdownHelper.ShutdownToken);
        }

        #endregion // Constructors

        #region Destructors

        ~WatcherService() {
            this.Dispose(false);
        }

        #endregion // Destructors

        #region Methods

        #region Methods - Public



        public void StartWatching(DirectoryInfo directory, bool keepAlive = false) {
            logger.LogDebug("StartWatching: " + directory.Name);
            if (activeWatchers.ContainsKey(directory.FullName)) {
                return;
            }

            var watcher = new StandardFileSystemWatcher(directory, includeSubdirectories: false);

            // Create the event debouncer, which will separate out and fire bursts of events.
            var settledEvents = new SettledFileWatcher(watcher, new DuplicatesRemover(false));

            // Fire this event to all listeners.
            settledEvents.Created += (s, e) => {
                logger.LogDebug($"Created {e.Type}: {e.FullPath}");
                Created?.Invoke(this, e);
            };
            settledEvents.Changed += (s, e) => {
                logger.LogDebug($"Changed {e.Type}: {e.FullPath}");
                Changed?.Invoke(this, e);
            };
            settledEvents.Moved += (s, e) => {
                logger.LogDebug($"Moved {e.Type}: {e.FirstFullPath} to {e.FullPath}");
                Moved?.Invoke(this, e);
            };
            settledEvents.Deleted += (s, e) => {
                logger.LogDebug($"Deleted {e.Type}: {e.FullPath}");
                Deleted?.Invoke(this, e);
            };

            activeWatchers[directory.FullName] = settledEvents;
            if (keepAlive) {
                keepAlivePaths.Add(directory.FullName);
            }
            watcher.EnableRaisingEvents = true;
        }

        public void StopWatching(DirectoryInfo directory) {
            logger.LogDebug("StopWatching: " + directory.Name);
            if (!activeWatchers.TryGetValue(directory.FullName, out var watcher)) {
                return;
            }
            if (keepAlivePaths.Contains(directory.FullName)) {
                return;
            }
            watcher.FileWatcher.Dispose();
            if (!activeWatchers.Remove(directory.FullName, out _)) {
                logger.LogDebug("StopWatching: Could not remove watcher for " + directory.Name);
            }
        }



        #endregion // Methods - Public

        #region Methods - Private


        #endregion // Methods - Private

        #region Methods - Protected

        // Implementation of disposable pattern. Please do not edit this code.
        // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {

            if (disposed)
                return;
            disposed = true;


            if (disposing) {
                foreach (var watcher in activeWatchers.Values) {
                    watcher.FileWatcher.Dispose();
                }
                activeWatchers.Clear();
            }
        }

        #endregion // Methods - Protected

        #endregion // Methods

    }

}
