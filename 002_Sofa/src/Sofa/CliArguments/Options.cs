using System.Collections.Generic;

namespace Sofa.CliArguments
{
    /// <summary>The options that <see cref="ArgumentParser.Parse"/> knows.</summary>
    public class Options : List<Option>
    {
    }
}
