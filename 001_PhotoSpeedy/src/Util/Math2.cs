namespace PhotoSpeedy.Util;

public static class Math2
{
    /// <summary>
    /// The remainder that is never negative: Mod(-1, 4) is 3.
    /// </summary>
    public static int Mod(int value, int divisor) => ((value % divisor) + divisor) % divisor;
}
