namespace PhotoSpeedy.Util;

/// <summary>
/// A SemaphoreSlim that releases a holder who has not released within releaseTimeoutMs. A holder is
/// the async flow that called WaitAsync; its late Release then releases nothing.
/// </summary>
public class AutoReleaseSemaphoreSlim(int initialCount, int maxCount, int releaseTimeoutMs)
{
    private class Hold
    {
        public int Released;
    }

    private readonly SemaphoreSlim semaphore = new(initialCount, maxCount);
    private readonly AsyncLocal<Hold?> currentHold = new();

    public int CurrentCount => semaphore.CurrentCount;

    /// <summary>
    /// Whether it was acquired; false when cancelled.
    /// </summary>
    public Task<bool> WaitAsync(CancellationToken cancellationToken)
    {
        // Set before any await, so that the caller's flow sees its own hold at Release.
        var hold = new Hold();
        currentHold.Value = hold;
        return WaitAsync(hold, cancellationToken);
    }

    public void Release()
    {
        if (currentHold.Value is { } hold)
        {
            ReleaseOnce(hold);
        }
    }

    private async Task<bool> WaitAsync(Hold hold, CancellationToken cancellationToken)
    {
        try
        {
            await semaphore.WaitAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            hold.Released = 1;
            return false;
        }

        _ = ReleaseAfterTimeoutAsync(hold);
        return true;
    }

    private async Task ReleaseAfterTimeoutAsync(Hold hold)
    {
        await Task.Delay(releaseTimeoutMs);
        ReleaseOnce(hold);
    }

    private void ReleaseOnce(Hold hold)
    {
        if (Interlocked.Exchange(ref hold.Released, 1) == 0)
        {
            semaphore.Release();
        }
    }
}
