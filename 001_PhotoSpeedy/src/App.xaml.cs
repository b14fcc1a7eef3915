/*
 * Starts the viewer. Main parses the command line, opens a console when any arguments were given,
 * and runs the WPF application. OnStartup builds a generic host that registers the services as
 * singletons, then resolves the shutdown helper and directory watchers, applies the saved UI
 * language, starts an update check on the thread pool and shows the main window. Settings are
 * loaded through SettingsService once, and a command-line image overrides the saved last image.
 * OnExit cancels the shared shutdown token, writes the current directory into the settings, saves
 * them and stops the host.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PhotoSpeedy.Command;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Helpers;
using PhotoSpeedy.Img;
using PhotoSpeedy.KeyNavigation;
using PhotoSpeedy.Search;
using PhotoSpeedy.Settings;
using PhotoSpeedy.UI;
using PhotoSpeedy.Util;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Velopack;

namespace PhotoSpeedy
{
    public partial class App : Application
    {
        /// <summary>
        /// Parsed command line, read later by the logging and AppSettings registrations inside
        /// OnStartup.
        /// </summary>
        private StartOptions startOptions;
        private IHost host;
        /// <summary>
        /// Resolved in OnStartup; OnExit cancels its token before anything else is torn down.
        /// </summary>
        private ShutdownHelper shutdownHelper;

        public App(StartOptions startOptions)
        {
            this.startOptions = startOptions;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Lets Velopack handle its install and update hooks before any console or window is
            // created.
            VelopackApp.Build().Run();

            // NoOptions is true only for an empty argument list, so even a bare image path opens a
            // console.
            var options = new StartOptions(args);

            // Show a console when options were passed
            if (!options.NoOptions)
            {
                ConsoleLib.AllocConsole();
            }

            var app = new App(options);
            app.InitializeComponent();
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            VelopackApp.Build().Run();

            host = Host.CreateDefaultBuilder()
                .ConfigureServices((context, services) =>
                {
                    services.AddLogging(builder =>
                    {
                        // The minimum level comes from -log and defaults to Information.
                        builder.SetMinimumLevel(startOptions.LogLevel);
                    });

                    services.AddSingleton<MainViewModel>();
                    services.AddSingleton<ExportViewModel>();
                    services.AddSingleton<AppCoordinator>();
                    services.AddSingleton<SettingsService>();
                    // The factory runs once, on first resolution. A file given on the command line
                    // replaces the saved LastImage for this session, and OnExit overwrites
                    // LastImage again before saving.
                    services.AddSingleton<AppSettings>(sp =>
                    {
                        var settings = sp.GetRequiredService<SettingsService>().Load();
                        if (startOptions.StartImageFile != null)
                        {
                            settings.LastImage = startOptions.StartImageFile.FullName;
                        }
                        return settings;
                    });
                    services.AddSingleton<AppConstants>();
                    services.AddSingleton<ImageProvider>();
                    services.AddSingleton<ImageNavigator>();
                    services.AddSingleton<ImagePrefetcher>();
                    services.AddSingleton<ImageScrollState>();
                    services.AddSingleton<ImageKeyNavigator>();
                    services.AddSingleton<DirectoryKeyNavigator>();
                    services.AddSingleton<DialogService>();
                    services.AddSingleton<DirectoryService>();
                    services.AddSingleton<DirectoryWatchers>();
                    services.AddSingleton<WatcherService>();
                    services.AddSingleton<SearchService>();
                    services.AddSingleton<CommandOp>();
                    services.AddSingleton<ImageLoader>();
                    services.AddSingleton<ImageMemoryCache>();
                    services.AddSingleton<ImageFileCache>();
                    services.AddSingleton<ImageMetadataStore>();
                    services.AddSingleton<ShutdownHelper>();
                    services.AddSingleton<MainWindow>();
                })
                .Build();

            shutdownHelper = host.Services.GetRequiredService<ShutdownHelper>();

            // Start the directory watchers
            host.Services.GetRequiredService<DirectoryWatchers>();

            // Apply the configured language
            var appSettings = host.Services.GetRequiredService<AppSettings>();
            // The culture is set on the current thread before MainWindow is resolved, so the
            // window is built with it. An empty or whitespace setting keeps the system culture,
            // and an unknown culture name makes the CultureInfo constructor throw.
            if (!string.IsNullOrWhiteSpace(appSettings.Language))
            {
                var culture = new CultureInfo(appSettings.Language);
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // The helper exposes a static Logger, so it is handed one from the container here
            // instead of through injection.
            TreeViewSelectHelper.Logger = host.Services.GetRequiredService<ILogger<TreeViewSelectHelper.TreeViewSelectHelperLog>>();

            // Runs off the UI thread so showing the window does not wait on the network, and its
            // task is not awaited.
            Task.Run(CheckForUpdates);

            host.Services.GetRequiredService<MainWindow>().Show();
        }

        private async Task CheckForUpdates()
        {
            var mgr = new UpdateManager("https://software.zalnofen.info/PhotoSpeedy");

            // CheckForUpdatesAsync returns null when no newer release exists. A found update is
            // only downloaded here, not applied.
            var newVersion = await mgr.CheckForUpdatesAsync();
            if (newVersion != null)
            {
                await mgr.DownloadUpdatesAsync(newVersion);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // Cancelled first so background work watching the token can stop before settings are
            // saved and the host is stopped.
            shutdownHelper.ShutdownCts.Cancel();

            var settingsService = host.Services.GetRequiredService<SettingsService>();
            var appSettings = host.Services.GetRequiredService<AppSettings>();
            var directoryService = host.Services.GetRequiredService<DirectoryService>();

            // Stores the current directory's full path, not a file, or an empty string when no
            // node or directory is selected.
            appSettings.LastImage = directoryService.CurrentNode?.Directory?.FullName ?? "";
            settingsService.Save(appSettings);

            if (host != null)
            {
                // Blocks the exiting thread until hosted services stop, then disposes the
                // container and its singletons.
                host.StopAsync().GetAwaiter().GetResult();
                host.Dispose();
            }

            Current.Shutdown();
        }
    }
}
