/*
 * Computes a file's path relative to a start directory, comparing case-insensitively and throwing
 * when the file lies outside it.
 */
using System;
using System.IO;

namespace Sofa.FileWatch.Util
{
    static class FileInfoExtensions
    {
        static readonly char[] backslash = new[] { '\\' };
        public static string GetRelativeName( this FileInfo file, DirectoryInfo startDir ) => GetRelativeName( file.FullName, startDir.FullName );

        public static string GetRelativeName( string fileName, string startDir )
        {
            // Both paths are made absolute, so relative input resolves against the current
            // directory.
            string filePath = new FileInfo( fileName ).FullName;
            string startPath = new FileInfo( startDir ).FullName;

            // Ends at a separator, so a folder named "C:\data2" does not match a start folder of
            // "C:\data".
            if ( !Path.EndsInDirectorySeparator( startPath ) ) startPath += Path.DirectorySeparatorChar;
            if ( !filePath.StartsWith( startPath, StringComparison.CurrentCultureIgnoreCase ) )
            {
                throw new Exception( fileName + " is not located in " + startDir + " or in one of the latter's subdirectories" );
            }

            // Example: file C:\data\sub\a.txt with start C:\data gives start C:\data\ and result
            // sub\a.txt.
            return filePath[startPath.Length..].TrimStart( backslash );
        }
    }
}
