using System.Runtime.InteropServices;

namespace PhotoSpeedy.Util;

public static class ConsoleLib
{
    /// <summary>
    /// Gives the process a console of its own, for the log.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool AllocConsole();
}
