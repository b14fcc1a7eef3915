using System;

namespace Sofa.CliArguments
{
    public class Option
    {
        public OptionKeys OptionKeys { get; set; } = OptionKeys.Keyless;

        /// <summary>Called with the option's arguments when the option is given.</summary>
        public Action<OptionArguments> OnOption { get; set; } = _ => { };

        /// <summary>Help on the parameters, e.g. "Program &lt;file&gt;".</summary>
        public string? ParametersHelp { get; set; }

        /// <summary>Help on the option, shown beside its keys.</summary>
        public string? OptionHelp { get; set; }
    }

    public class OptionArguments
    {
        public OptionArguments( string value ) => Value = value;

        /// <summary>
        /// The option's values joined by spaces; a value holding a space is put in double quotes,
        /// so SplitConsiderDoubleQuotes gives the values back.
        /// </summary>
        public string Value { get; }
    }
}
