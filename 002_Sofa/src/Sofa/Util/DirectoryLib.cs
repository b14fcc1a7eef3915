using System;
using System.IO;

namespace Sofa.Util
{
    public static class DirectoryLib
    {
        /// <summary>
        /// Two paths name the same folder when they are equal ignoring case and a trailing
        /// separator, e.g. "C:\Data\" and "c:\data". Two nulls are equal, a null and a path are not.
        /// </summary>
        public static bool NamesEqual( string? pathA, string? pathB )
        {
            if ( pathA == null || pathB == null ) return pathA == pathB;

            return string.Equals( Path.TrimEndingDirectorySeparator( pathA ), Path.TrimEndingDirectorySeparator( pathB ),
                StringComparison.OrdinalIgnoreCase );
        }
    }
}
