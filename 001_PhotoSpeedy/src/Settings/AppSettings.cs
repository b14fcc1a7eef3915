using PhotoSpeedy.UI;
using System;

namespace PhotoSpeedy.Settings
{
    /// <summary>
    /// Represents application settings which can be persisted.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Gets or sets the last opened image file path.
        /// </summary>
        public string LastImage { get; set; }

        /// <summary>
        /// Gets or sets the selected language code (e.g., "en", "de").
        /// </summary>
        public string Language { get; set; } = "de"; // Default to German

        /// <summary>
        /// Gets or sets the width of the directory tree panel in the UI.
        /// </summary>
        public string DirectoryTreeWidth { get; set; } = "250";

        /// <summary>
        /// Gets or sets the export path
        /// </summary>
        public string ExportPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhotoSpeedyExports");

        /// <summary>
        /// Export options stored with the other preferences; ExportQualityIndex is an index into a
        /// list of quality choices, defaulting to the third entry.
        /// </summary>
        public int ExportResizeWidth { get; set; } = 1024;
        /// <summary>
        /// No initializer, so a new instance gets the enum's default value.
        /// </summary>
        public ExportViewModel.SizeOption ExportSizeOption { get; set; }
        public int ExportQualityIndex { get; set; } = 2;

    }
}
