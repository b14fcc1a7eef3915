/*
 * Turns one queued watcher event into a record of a single change: its first and current path, the
 * change kind, the time it was queued, and a sequence number drawn from a static counter shared by
 * every instance. Whether the entry is a file or a directory is probed on disk, and only while it
 * is still Unknown. This lets a later refresh fill it in once the entry can be seen. HasSettled
 * compares the change time with a clock value from the caller to decide whether the change has
 * been quiet long enough.
 */
using System;
using System.IO;

namespace Sofa.FileWatch
{
    public enum ChangeType
    {
        Created,
        Changed,
        Deleted,
        Moved,
        None
    }

    public enum ChangedFileType
    {
        Unknown,
        File,
        Directory
    }

    public class ChangedFileEvent
    {
        /// <summary>
        /// Each event built from a watcher event takes the next value. Callers sort by the
        /// resulting UpdateOrder to restore trigger order. The internal constructor copies an order
        /// instead of drawing a new one.
        /// </summary>
        static int nextUpdateOrder;
        public string FullPath { get; private set; }
        public string FirstFullPath { get; private set; }
        public string Name { get { return Path.GetFileName( FullPath ); } }
        public string FirstName { get { return Path.GetFileName( FirstFullPath ); } }
        public ChangedFileType Type { get; set; } = ChangedFileType.Unknown;
        public ChangeType ChangeType { get; }
        public DateTime ChangeTime { get; }
        public int UpdateOrder { get; }

        public ChangedFileEvent( FileSystemEvent fileSysEvent )
        {
            // For a rename, the first path is the old path. For any other event, both paths are
            // the same.
            FirstFullPath = (fileSysEvent.Args is RenamedEventArgs e) ? e.OldFullPath : fileSysEvent.Args.FullPath;
            FullPath = fileSysEvent.Args.FullPath;
            RefreshType();
            ChangeType = ChangeTypeFrom( fileSysEvent );
            ChangeTime = fileSysEvent.CreationTime;
            UpdateOrder = nextUpdateOrder++;
        }

        internal ChangedFileEvent( string fullPath, string firstFullPath, ChangedFileType type, ChangeType changeType,
            DateTime changeTime, int updateOrder )
        {
            FullPath = fullPath;
            FirstFullPath = firstFullPath;
            Type = type;
            ChangeType = changeType;
            ChangeTime = changeTime;
            UpdateOrder = updateOrder;
        }

        /// <summary>
        /// A watcher rename becomes Moved. Any other WatcherChangeTypes value throws
        /// ArgumentException.
        /// </summary>
        static ChangeType ChangeTypeFrom( FileSystemEvent fileSysEvent ) => fileSysEvent.Args.ChangeType switch
        {
            WatcherChangeTypes.Created => ChangeType.Created,
            WatcherChangeTypes.Changed => ChangeType.Changed,
            WatcherChangeTypes.Renamed => ChangeType.Moved,
            WatcherChangeTypes.Deleted => ChangeType.Deleted,
            _ => throw new ArgumentException( $"Unknon ChangeType: {fileSysEvent.Args.ChangeType}" )
        };

        public void RefreshType()
        {
            // Once the type is known, it is never probed again, so a deleted entry keeps the type
            // it had.
            if ( Type != ChangedFileType.Unknown ) return;

            if ( Directory.Exists( FullPath ) )
                Type = ChangedFileType.Directory;
            else if ( FileExists( FullPath ) )
                Type = ChangedFileType.File;
        }

        /// <summary>
        /// Existence is tested by opening the file. Any failure, such as a file held open by
        /// another process or missing permission, counts as not existing.
        /// </summary>
        static bool FileExists( string path )
        {
            try
            {
                using var _ = File.Open( path, FileMode.Open );
                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Falls back to FileInfo.Exists when the open-based probe left the type Unknown, for
        /// example for a file that could not be opened.
        /// </summary>
        public void RefreshType( FileInfo correspondingFile )
        {
            RefreshType();
            if ( Type != ChangedFileType.Unknown ) return;

            if ( correspondingFile.Exists )
                Type = ChangedFileType.File;
        }

        public void RefreshType( DirectoryInfo correspondingDir )
        {
            RefreshType();
            if ( Type != ChangedFileType.Unknown ) return;

            if ( correspondingDir.Exists )
                Type = ChangedFileType.Directory;
        }

        /// <summary>
        /// Example: with ChangeTime 10:00:00.000 and settleTimeMs 500, the event counts as settled
        /// once now is at or after 10:00:00.500.
        /// </summary>
        public bool HasSettled( int settleTimeMs, DateTime now ) => ChangeTime + TimeSpan.FromMilliseconds( settleTimeMs ) <= now;

        /// <summary>
        /// Created and None fall through to the default object text.
        /// </summary>
        public override string ToString() => ChangeType switch
        {
            ChangeType.Changed => "Change " + FullPath,
            ChangeType.Deleted => "Delete " + FirstFullPath,
            ChangeType.Moved => "Move " + FirstFullPath + " to " + FullPath,
            _ => base.ToString()
        };
    }
}
