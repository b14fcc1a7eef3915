/*
 * Carries the raw command-line arguments. Empty by default, which Parse treats as none given.
 */
namespace Sofa.CliArguments
{
    public class Arguments
    {
        public string[] AsArray { get; set; } = [];
    }
}
