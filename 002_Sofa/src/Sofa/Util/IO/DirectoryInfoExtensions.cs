/*
 * DirectoryInfo helpers for building child paths without touching the disk, creating a directory
 * on demand, comparing by full name, and removing an empty directory.
 */
using System.IO;
using System.Linq;

namespace Sofa.Util.IO
{
    public static class DirectoryInfoExtensions
    {
        public static DirectoryInfo SubDirectory( this DirectoryInfo directory, string subDirectoryName )
        {
            return new DirectoryInfo( Path.Combine( directory.FullName, subDirectoryName ) );
        }

        public static FileInfo File( this DirectoryInfo directory, string fileName )
        {
            return new FileInfo( Path.Combine( directory.FullName, fileName ) );
        }

        /// <summary>
        /// Returns the same instance so calls can be chained.
        /// </summary>
        public static DirectoryInfo CreateIfNotExists( this DirectoryInfo directory )
        {
            if ( !directory.Exists )
            {
                directory.Create();
            }
            return directory;
        }

        /// <summary>
        /// A null other passes a null name to DirectoryLib.NamesEqual.
        /// </summary>
        public static bool EqualByName( this DirectoryInfo directory, DirectoryInfo? other ) => DirectoryLib.NamesEqual( directory.FullName, other?.FullName );

        /// <summary>
        /// Deletes non-recursively, and only when the directory exists and has no files or
        /// subdirectories.
        /// </summary>
        public static void DeleteIfEmpty( this DirectoryInfo directory )
        {
            if ( directory.Exists && !directory.GetFileSystemInfos().Any() )
            {
                directory.Delete( false );
            }
        }
    }
}
