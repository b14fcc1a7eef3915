/*
 * Parses a command-line argument array into calls on the matching options' OnOption callbacks.
 * With no arguments, only options whose OptionKeys is the Empty instance are called, with an empty
 * value. Otherwise the values before the first key go to the Keyless options, and each later key
 * with its values goes to the first option listing that key. Empty and Keyless hold the same empty
 * key list but are different instances, so the reference comparison tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sofa.CliArguments
{
    /// <summary>
    /// An argument starting with '-' is a key; the values after it, up to the next key, are its
    /// arguments. Values before the first key are the keyless ones.
    /// </summary>
    public class ArgumentParser
    {
        /// <summary>
        /// When false, an unknown key and its values are dropped without notice.
        /// </summary>
        public bool ExceptionOnUnknownOption { get; set; }
        public OptionOrder OptionOrder { get; set; } = OptionOrder.Any;

        public void Parse( Arguments arguments, Options options )
        {
            var args = arguments.AsArray;
            if ( args.Length == 0 )
            {
                foreach ( var option in options.Where( option => option.OptionKeys == OptionKeys.Empty ) )
                    option.OnOption( new OptionArguments( "" ) );
                return;
            }

            var index = 0;
            // If the first argument is already a key, this list is empty and no Keyless option is
            // called.
            var keyless = TakeValues( args, ref index );
            if ( keyless.Count > 0 )
                foreach ( var option in options.Where( option => option.OptionKeys == OptionKeys.Keyless ) )
                    option.OnOption( new OptionArguments( Join( keyless ) ) );

            while ( index < args.Length )
            {
                // The key keeps its dash, so an option must list it as "-log", not "log". Matching
                // ignores case.
                var key = args[index++];
                var values = TakeValues( args, ref index );
                // With several options sharing a key, only the first in the list is called.
                var keyed = options.FirstOrDefault( option => option.OptionKeys.Keys.Contains( key, StringComparer.OrdinalIgnoreCase ) );
                if ( keyed != null )
                    keyed.OnOption( new OptionArguments( Join( values ) ) );
                else if ( ExceptionOnUnknownOption )
                    throw new OptionsException( $"Unknown option: {key}{Environment.NewLine}{Help( options )}" );
            }
        }

        /// <summary>
        /// Advances index past the values and stops at the next argument starting with '-'. Such an
        /// argument is always read as a key, even "-5".
        /// </summary>
        static List<string> TakeValues( string[] args, ref int index )
        {
            var values = new List<string>();
            while ( index < args.Length && !args[index].StartsWith( '-' ) )
                values.Add( args[index++] );
            return values;
        }

        /// <summary>
        /// Values "a" and "b c" give `a "b c"`, so a value with spaces survives the later split.
        /// </summary>
        static string Join( IEnumerable<string> values ) => string.Join( " ", values.Select( value => value.Contains( ' ' ) ? $"\"{value}\"" : value ) );

        /// <summary>
        /// Lists the "Usage:" lines first, then one line per helped option, such as "  -log: sets
        /// the log level".
        /// </summary>
        static string Help( Options options )
        {
            var lines = options.Where( option => option.ParametersHelp != null ).Select( option => "Usage: " + option.ParametersHelp )
                .Concat( options.Where( option => option.OptionHelp != null )
                    .Select( option => $"  {string.Join( ", ", option.OptionKeys.Keys )}: {option.OptionHelp}" ) );
            return string.Join( Environment.NewLine, lines );
        }
    }
}
