/*
 * Turns the command-line arguments into start settings: whether any were passed, an optional image
 * to open, and a log level. Each Option callback sets one property while the parser runs inside
 * the constructor, so the values are final once it returns.
 */
using Microsoft.Extensions.Logging;
using PhotoSpeedy.Img;
using Sofa.CliArguments;
using Sofa.CliArguments.Util;
using System.IO;

namespace PhotoSpeedy
{
    public class StartOptions
    {
        public bool NoOptions { get; private set; }

        /// <summary>
        /// Null when no path was given.
        /// </summary>
        public ImageFile? StartImageFile { get; private set; }

        public LogLevel LogLevel { get; private set; } = LogLevel.Information;

        public StartOptions(string[] args)
        {
            var options = new Options();

            // Matches an empty argument list.
            options.Add(new Option
            {
                OptionKeys = OptionKeys.Empty,
                OnOption = optionArgs =>
                {
                    NoOptions = true;
                }
            });

            options.Add(new Option
            {
                OptionKeys = OptionKeys.Keyless,
                OnOption = optionArgs =>
                {
                    // The value is split with quotes taken into account. Only the first value
                    // becomes the start image, and later ones are ignored.
                    var values = optionArgs.Value.SplitConsiderDoubleQuotes();
                    if (values.Length != 0)
                    {
                        StartImageFile = new ImageFile(new FileInfo(values[0]));
                    }
                },
                ParametersHelp = "PhotoSpeedy <image to show>"
            });

            options.Add(new Option
            {
                OptionKeys = new OptionKeys(new[] { "-log" }),
                OnOption = optionArgs =>
                {
                    // Matching is case-insensitive, so "-log DEBUG" gives LogLevel.Debug. Any
                    // other value aborts parsing with an OptionsException.
                    LogLevel = optionArgs.Value.ToLower() switch
                    {
                        "trace" => LogLevel.Trace,
                        "debug" => LogLevel.Debug,
                        "info" => LogLevel.Information,
                        "warn" => LogLevel.Warning,
                        "error" => LogLevel.Error,
                        _ => throw new OptionsException("Unknown log level: " + optionArgs.Value + ". Valid values are: trace, debug, info, warn, error.")
                    };
                },
                OptionHelp = "sets the log level (trace, debug, info, warn, error)"
            });

            // Unknown options throw instead of being skipped, and options may appear in any order.
            new ArgumentParser
            {
                ExceptionOnUnknownOption = true,
                OptionOrder = OptionOrder.Any
            }.Parse(new Arguments { AsArray = args }, options);
        }
    }
}
