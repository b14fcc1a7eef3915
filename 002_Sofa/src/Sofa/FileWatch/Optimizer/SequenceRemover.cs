/*
 * Optimizer that reduces the pending events to at most one per path, the most recent one, and
 * drops paths whose history shows a short-lived entry. Each move is first split into a Deleted at
 * the old path and a Changed at the new path. Events are then grouped per path, and each group
 * marks its last entry as most recent and decides whether that entry is permanent. The list is
 * rebuilt from the surviving entries in the order of the expanded sequence, with no Moved events
 * left.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sofa.FileWatch.Util;
using Sofa.Util.Collections;

namespace Sofa.FileWatch.Optimizer
{
    public class SequenceRemover : IFileEventsOptimizer
    {
        readonly DirectoryInfo workingDirectory;
        public SequenceRemover( DirectoryInfo workingDirectory ) => this.workingDirectory = workingDirectory;

        public void Optimize( List<ChangedFileEvent> fileEvents )
        {
            var updateEvents =
                fileEvents
                    .Select( fileEvent => new UpdateEvent( fileEvent, workingDirectory ) )
                    .SelectMany( ReplaceMove )
                    .ToArray();

            // The factory gives each path an empty group the first time it is indexed.
            var fileMoves = new SortedLazyList<string, UpdateEvents>() { DefaultValue = () => new UpdateEvents() };
            foreach ( var updateEvent in updateEvents ) fileMoves[updateEvent.FullPath].Add( updateEvent );
            foreach ( var pathEvents in fileMoves ) pathEvents.Value.MarkEvents();
            // Only the last event of each path survives, and only if its group did not judge it
            // volatile.
            var lastPermanentEvents = updateEvents.Where( updateEvent => updateEvent.MostRecent ).Where( updateEvent => updateEvent.Permanent ).ToArray();

            fileEvents.Clear();
            foreach ( var updateEvent in lastPermanentEvents )
            {
                // The first path is set to the current path, and type, time and UpdateOrder come
                // from the original event. The two halves of a split move therefore share one
                // UpdateOrder.
                var fileEvent = new ChangedFileEvent( updateEvent.FullPath, updateEvent.FullPath, updateEvent.FileEvent.Type,
                    updateEvent.ChangeType, updateEvent.FileEvent.ChangeTime, updateEvent.FileEvent.UpdateOrder );
                fileEvents.Add( fileEvent );
            }
        }

        IEnumerable<UpdateEvent> ReplaceMove( UpdateEvent updateEvent )
        {
            if ( updateEvent.FileEvent.ChangeType == ChangeType.Moved )
            {
                // Example: a move from a.txt to b.txt yields Deleted for a.txt and Changed for
                // b.txt.
                yield return new UpdateEvent( updateEvent.FileEvent, updateEvent.FileEvent.FirstFullPath, ChangeType.Deleted, workingDirectory );
                yield return new UpdateEvent( updateEvent.FileEvent, updateEvent.FileEvent.FullPath, ChangeType.Changed, workingDirectory );
            }
            else
                yield return updateEvent;
        }

        /// <summary>
        /// One event as seen at a single path. Its flags are set by UpdateEvents.MarkEvents.
        /// </summary>
        class UpdateEvent
        {
            readonly DirectoryInfo workingDirectory;
            public ChangedFileEvent FileEvent { get; }
            public string FullPath { get; }
            public ChangeType ChangeType { get; }
            public UpdateEvent( ChangedFileEvent fileEvent, DirectoryInfo workingDirectory )
                : this( fileEvent, fileEvent.FullPath, fileEvent.ChangeType, workingDirectory ) { }
            public bool MostRecent { get; set; } = false;
            /// <summary>
            /// Defaults to permanent. MarkEvents can clear it only on the last entry of a group.
            /// </summary>
            public bool Permanent { get; set; } = true;

            public UpdateEvent( ChangedFileEvent fileEvent, string fullPath, ChangeType changeType, DirectoryInfo workingDirectory )
            {
                FileEvent = fileEvent;
                FullPath = fullPath;
                ChangeType = changeType;
                this.workingDirectory = workingDirectory;
            }
            string PermanentString { get => Permanent ? "permanent, " : "volatile, "; }
            string MostRecentString { get => MostRecent ? "most recent, " : ""; }
            /// <summary>
            /// GetRelativeName throws for a path outside the working directory.
            /// </summary>
            public override string ToString() => $"{PermanentString}{MostRecentString}{ChangeType}, {new FileInfo( FullPath ).GetRelativeName( workingDirectory )}";
        }

        class UpdateEvents
        {
            readonly List<UpdateEvent> updateEvents = new();

            public void Add( UpdateEvent updateEvent ) => updateEvents.Add( updateEvent );

            enum State
            {
                WaitingCreate,
                MayBeVolatile,
                Permanent
            };

            /// <summary>
            /// Last() throws on an empty group. Optimize creates groups only through the indexer
            /// just before adding, so they are never empty there.
            /// </summary>
            public void MarkEvents()
            {
                updateEvents.Last().MostRecent = true;
                var state = State.WaitingCreate;
                // Only the WaitingCreate state has a case, so the first Created or Deleted fixes
                // the state. The state follows the original event's type, so halves of a split
                // move, whose original type is Moved, leave it unchanged.
                foreach ( var updateEvent in updateEvents )
                    switch ( state )
                    {
                        case State.WaitingCreate:
                            switch ( updateEvent.FileEvent.ChangeType )
                            {
                                case ChangeType.Created: state = State.MayBeVolatile; break;
                                case ChangeType.Changed: break;
                                case ChangeType.Deleted: state = State.Permanent; break;
                            }
                            break;
                    }
                // Example: Created, Changed, Deleted is volatile and the path is dropped. Deleted,
                // Created, Deleted reaches Permanent first, so the final Deleted is kept.
                var isVolatileSequence = state == State.MayBeVolatile && updateEvents.Last().ChangeType == ChangeType.Deleted;
                updateEvents.Last().Permanent = !isVolatileSequence;
            }
        }
    }
}
