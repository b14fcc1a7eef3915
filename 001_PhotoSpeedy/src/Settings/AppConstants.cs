using System.Reflection;

namespace PhotoSpeedy.Settings
{
    /// <summary>
    /// Provides static constants for the application, such as the window title.
    /// </summary>
    public class AppConstants
    {
        /// <summary>
        /// Gets the version-based title of the application.
        /// Combines "PhotoSpeedy" with the version from the entry assembly.
        /// </summary>
        public string Title
        {
            get
            {
                var version = Assembly.GetEntryAssembly().GetName().Version; // e.g., 1.2.3.5
                var versionString = $"{version.Major}.{version.Minor}.{version.Build}";
                // Example result: "PhotoSpeedy (v1.2.3)".
                return $"PhotoSpeedy (v{versionString})";
            }
        }
    }
}
