using System.IO;
using System.Linq;

namespace Sofa.FileWatch.Util
{
    static class DirectoryInfoExtensions
    {
        public static DirectoryInfo SubDirectory( this DirectoryInfo directory, string subDirectoryName )
        {
            return new DirectoryInfo( Path.Combine( directory.FullName, subDirectoryName ) );
        }

        public static FileInfo File( this DirectoryInfo directory, string fileName )
        {
            return new FileInfo( Path.Combine( directory.FullName, fileName ) );
        }

        public static void CreateIfNotExists( this DirectoryInfo directory )
        {
            if ( !directory.Exists )
            {
                directory.Create();
            }
        }

        public static void DeleteIfEmpty( this DirectoryInfo directory )
        {
            // Only removes a directory that has no files and no subdirectories, so the
            // non-recursive delete does not fail on content.
            if ( directory.Exists && !directory.GetFileSystemInfos().Any() )
            {
                directory.Delete( false );
            }
        }
    }
}
