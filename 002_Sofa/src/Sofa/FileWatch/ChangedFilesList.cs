/*
 * Collects watcher events and hands back the ones that have settled. Each call to
 * GetRemoveSettledFiles drains the concurrent queue into the pending list and lets the optimizer
 * rewrite that list. It then removes and returns, in trigger order, the events at least
 * settleTimeMs old, leaving the rest for a later call. The monitor lock keeps two such calls, or a
 * call and ShowUnprocessedFileEvents, from working on the list at the same time.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Sofa.FileWatch.Optimizer;
using Sofa.FileWatch.Util;
using Sofa.Log;

namespace Sofa.FileWatch
{
    /// <summary>
    /// Detailed information about different events that
    /// may have occured for a file.
    /// </summary>
    public class ChangedFilesList
    {
        static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        readonly IFileEventsOptimizer optimizer;

        public bool EventsPending { get => fileEventList.Count > 0; }

        readonly List<ChangedFileEvent> fileEventList = new();
        readonly object monitor = new();

        public ChangedFilesList( IFileEventsOptimizer optimizer ) => this.optimizer = optimizer;
        void AddToFileEventList( FileSystemEvent fileSysEvent ) => fileEventList.Add( new ChangedFileEvent( fileSysEvent ) );

        public IEnumerable<ChangedFileEvent> GetRemoveSettledFiles( ConcurrentQueue<FileSystemEvent> fileEventQueue, int settleTimeMs )
        {
            lock ( monitor )
            {
                fileEventQueue.DequeueAndDo( AddToFileEventList );
                // The optimizer sees every pending event, settled or not, so it can merge a path's
                // events before any of them are released.
                optimizer.Optimize( fileEventList );

                // Check if any events have idled long enough to be considered fully changed.
                // Also, bring events into the same order they were triggered.
                var now = System.DateTime.Now;
                var changedFiles = new List<ChangedFileEvent>();
                foreach ( var fileEvent in fileEventList )
                    if ( fileEvent.HasSettled( settleTimeMs, now ) )
                        changedFiles.Add( fileEvent );

                // Optimizers rebuild the list, so sorting by UpdateOrder restores the order in
                // which the events were triggered.
                changedFiles.Sort( ( fileEventA, fileEventB ) => fileEventA.UpdateOrder.CompareTo( fileEventB.UpdateOrder ) );
                // ChangedFileEvent does not override Equals, so Remove matches by reference and
                // takes out exactly the instances collected above.
                changedFiles.ForEach( fileEvent => fileEventList.Remove( fileEvent ) );
                return changedFiles;
            }
        }

        /// <summary>
        /// Lists fileEventList under the monitor, so a running tick finishes first.
        /// </summary>
        public void ShowUnprocessedFileEvents( ConcurrentQueue<FileSystemEvent> fileEvents, int settleTimeMs )
        {
            var now = System.DateTime.Now;
            logger.Debug( "File events still in queue:" );
            foreach ( var fileSysEvent in fileEvents )
            {
                // Events are built here only for display, but each construction still advances the
                // shared UpdateOrder counter.
                var fileEvent = new ChangedFileEvent( fileSysEvent );
                var settled = fileEvent.HasSettled( settleTimeMs, now );
                logger.Debug( $"settled: {settled}, {fileEvent}" );
            }

            logger.Debug( $"File events waiting to settle or not yet collected with {nameof( GetRemoveSettledFiles )}():" );
            lock ( monitor )
                foreach ( var fileEvent in fileEventList )
                    logger.Debug( fileEvent.ToString() );
        }
    }
}
