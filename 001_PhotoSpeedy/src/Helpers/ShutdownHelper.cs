/*
 * Exposes one cancellation source, created with each instance, together with its token.
 */
namespace PhotoSpeedy.Helpers;
public class ShutdownHelper
{
    public CancellationTokenSource ShutdownCts { get; } = new();
    public CancellationToken ShutdownToken => ShutdownCts.Token;
}
