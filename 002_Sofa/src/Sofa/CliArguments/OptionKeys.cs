using System;

namespace Sofa.CliArguments
{
    public class OptionKeys
    {
        /// <summary>Stands for no argument at all being given.</summary>
        public static readonly OptionKeys Empty = new( Array.Empty<string>() );

        /// <summary>Stands for the values that no key precedes.</summary>
        public static readonly OptionKeys Keyless = new( Array.Empty<string>() );

        public OptionKeys( string[] keys ) => Keys = keys;

        public string[] Keys { get; }
    }

    public enum OptionOrder
    {
        /// <summary>Keyed options may follow each other in any order.</summary>
        Any
    }
}
