namespace PhotoSpeedy.Util;

/// <summary>
/// Collapses calls in quick succession: only the last call's work runs, once no newer call came
/// within the settling time. The earlier calls return without running theirs.
/// </summary>
public class SettlingTimer(TimeSpan settlingTime)
{
    private long lastCall;

    public async Task DoWhenSettledAsync(Func<Task> work)
    {
        var call = Interlocked.Increment(ref lastCall);
        await Task.Delay(settlingTime);
        if (call == Interlocked.Read(ref lastCall))
        {
            await work();
        }
    }
}
