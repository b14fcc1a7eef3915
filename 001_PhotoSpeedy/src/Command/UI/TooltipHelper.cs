using System.Windows.Input;

namespace PhotoSpeedy.Command.UI;
public static class TooltipHelper
{
	/// <summary>
	/// Builds text such as "Delete (Del)"; an empty text yields an empty tooltip even when a
	/// shortcut is given.
	/// </summary>
	public static string Join(string tooltipText, KeyGesture? shortcut)
	{
        if (string.IsNullOrEmpty(tooltipText)) return string.Empty;
        if (shortcut == null) return tooltipText;
        
        // GetDisplayStringForCulture returns a nice string representation of the key gesture, e.g. "Ctrl+C"
		var shortcutText = shortcut.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentUICulture); 

        return tooltipText + " (" + shortcutText + ")";
    }
}
