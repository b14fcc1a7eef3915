/*
 * Optimizer that drops repeated events for a path. An event is kept only when its change type
 * differs from the previous event seen for that path, so a run of Changed events collapses to its
 * first. When replaceCreated is set, Created is first rewritten to Changed, so a creation followed
 * by edits reduces to one Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sofa.FileWatch.Optimizer
{
    public class DuplicatesRemover : IFileEventsOptimizer
    {
        readonly bool replaceCreated;

        public DuplicatesRemover( bool replaceCreated ) => this.replaceCreated = replaceCreated;

        public void Optimize( List<ChangedFileEvent> fileEvents )
        {
            // Process replaceCreated and store in sorted list for easier processing.
            var updateEvents =
                fileEvents
                    .Select( ReplaceCreatedIfRequested )
                    .ToArray();
            // Holds the latest event seen per path and serves only as a lookup.
            var sortedEvents = new SortedList<string, ChangedFileEvent>();
            fileEvents.Clear();
            foreach ( var fileEvent in updateEvents )
            {
                if ( sortedEvents.TryGetValue( fileEvent.FullPath, out var priorEvent ) )
                {
                    // Example: Changed, Changed, Deleted, Changed for a.txt keeps the first, third
                    // and fourth events.
                    if ( fileEvent.ChangeType != priorEvent.ChangeType )
                    {
                        fileEvents.Add( fileEvent );
                    }
                    sortedEvents[fileEvent.FullPath] = fileEvent;
                }
                else
                {
                    fileEvents.Add( fileEvent );
                    sortedEvents.Add( fileEvent.FullPath, fileEvent );
                }
            }
        }

        ChangedFileEvent ReplaceCreatedIfRequested( ChangedFileEvent fileEvent )
        {
            if ( replaceCreated )
            {
                // The copy keeps the time and UpdateOrder, so settling and ordering are
                // unaffected.
                return fileEvent.ChangeType == ChangeType.Created ?
                    new ChangedFileEvent( fileEvent.FullPath, fileEvent.FirstFullPath, fileEvent.Type, ChangeType.Changed, fileEvent.ChangeTime, fileEvent.UpdateOrder ) : fileEvent;
            }
            return fileEvent;
        }
    }
}
