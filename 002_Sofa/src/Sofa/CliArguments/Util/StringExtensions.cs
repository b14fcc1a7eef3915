using System.Collections.Generic;
using System.Text;

namespace Sofa.CliArguments.Util
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits at spaces outside double quotes and drops the quotes: "a \"b c\"" gives "a" and
        /// "b c". Empty pieces are left out.
        /// </summary>
        public static string[] SplitConsiderDoubleQuotes( this string text )
        {
            var parts = new List<string>();
            var part = new StringBuilder();
            var quoted = false;
            foreach ( var c in text )
            {
                if ( c == '"' )
                    quoted = !quoted;
                else if ( c == ' ' && !quoted )
                    AddPart( parts, part );
                else
                    part.Append( c );
            }
            AddPart( parts, part );
            return parts.ToArray();
        }

        static void AddPart( List<string> parts, StringBuilder part )
        {
            if ( part.Length > 0 ) parts.Add( part.ToString() );
            part.Clear();
        }
    }
}
