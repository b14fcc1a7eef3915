namespace PhotoSpeedy.Util;

/// <summary>
/// Tells whether the time has passed since Elapsed was last read (or the timer was made); each
/// read starts the measure anew.
/// </summary>
public class ElapsedTimer(TimeSpan time)
{
    private long lastRead = System.Diagnostics.Stopwatch.GetTimestamp();

    public bool Elapsed
    {
        get
        {
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            return System.Diagnostics.Stopwatch.GetElapsedTime(Interlocked.Exchange(ref lastRead, now), now) >= time;
        }
    }
}
