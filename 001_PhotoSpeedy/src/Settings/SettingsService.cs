using Microsoft.Extensions.Logging;
using Sofa.Util.IO;
using System.IO;
using System.Text.Json;

namespace PhotoSpeedy.Settings
{
    /// <summary>
    /// Handles loading and saving of <see cref="AppSettings"/> to a persistent JSON file.
    /// </summary>
    public class SettingsService
    {
        /// <summary>
        /// Trailing commas are accepted so a hand-edited settings file still loads.
        /// </summary>
        private static readonly JsonSerializerOptions jsonReadOptions = new JsonSerializerOptions() {  AllowTrailingCommas = true };
        private static readonly JsonSerializerOptions jsonWriteOptions = new JsonSerializerOptions() {  WriteIndented = true };
        private readonly ILogger<SettingsService> logger;
        private readonly FileInfo settingsFile;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsService"/> class.
        /// </summary>
        public SettingsService(ILogger<SettingsService> logger)
        {
            this.logger = logger;
            // The folder is created when the service is constructed, so Save can write without
            // checking for it.
            settingsFile = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                .SubDirectory("PhotoSpeedy")
                .CreateIfNotExists()
                .File("settings.json");
        }

        /// <summary>
        /// Loads settings from file. Returns default settings if not found or on error.
        /// </summary>
        /// <returns>An <see cref="AppSettings"/> instance.</returns>
        public AppSettings Load()
        {
            // A missing file is the normal first-run case and is not logged.
            if (!settingsFile.Exists)
            {
                return new AppSettings();
            }

            try
            {
                var json = File.ReadAllText(settingsFile.FullName);
                // A file holding the JSON literal null deserializes to null, which falls back to
                // defaults; properties missing from the JSON keep their initializer values.
                return JsonSerializer.Deserialize<AppSettings>(json, jsonReadOptions) ?? new AppSettings();
            }
            catch (Exception exc)
            {
                // Any read or parse failure is logged at debug level only, and the caller gets
                // defaults instead of an exception.
                logger.LogDebug("Cannot load settings from {Path}. Error: {ErrorMessage}", settingsFile.FullName, exc.Message);
                return new AppSettings();
            }
        }

        /// <summary>
        /// Saves the provided settings to file in JSON format.
        /// </summary>
        /// <param name="settings">The settings to save.</param>
        public void Save(AppSettings settings)
        {
            try
            {
                var json = JsonSerializer.Serialize(settings, jsonWriteOptions);
                File.WriteAllText(settingsFile.FullName, json);
            }
            catch (Exception exc)
            {
                // Write failures are logged and then swallowed, so the caller cannot tell whether
                // the settings were saved.
                logger.LogDebug("Cannot write settings to {Path}. Error: {ErrorMessage}", settingsFile.FullName, exc.Message);
            }
        }
    }
}
