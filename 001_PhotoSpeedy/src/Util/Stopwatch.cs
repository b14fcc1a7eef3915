using Microsoft.Extensions.Logging;

namespace PhotoSpeedy.Util;

/// <summary>
/// Logs its name and the time since it was made, at debug level; without a logger to the debug
/// output.
/// </summary>
public class Stopwatch(string name, ILogger? logger = null)
{
    private readonly long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

    public void Lap()
    {
        var message = $"{name}: {System.Diagnostics.Stopwatch.GetElapsedTime(startTimestamp).TotalMilliseconds:0} ms";
        if (logger != null)
        {
            logger.LogDebug(message);
        }
        else
        {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
