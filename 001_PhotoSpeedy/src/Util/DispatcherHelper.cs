using System.Windows;

namespace PhotoSpeedy.Util;

public static class DispatcherHelper
{
    /// <summary>
    /// Runs the action on the UI thread; inline where already there or where no application runs.
    /// </summary>
    public static void Invoke(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }
}
