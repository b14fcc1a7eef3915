using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Helpers;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PhotoSpeedy.Search
{
    /// <summary>
    /// Stellt die Funktionalitäten für die Suche nach Verzeichnissen zur Verfügung.
    /// </summary>
    public partial class SearchService : ObservableObject
    {
        private readonly DirectoryService directoryService;
        private readonly AppCoordinator appCoordinator;
        private readonly ShutdownHelper shutdownHelper;
        /// <summary>
        /// Text captured when the box gains focus. LostFocus compares against it to decide whether
        /// to navigate, and restores it when the typed folder does not exist.
        /// </summary>
        private string searchTextWhenGotFocus = string.Empty;

        /// <summary>
        /// Initialisiert eine Instanz von <see cref="SearchService"/>.
        /// </summary>
        /// <param name="directoryService">Ein <see cref="DirectoryService"/>.</param>
        /// <param name="appCoordinator">Ein <see cref="AppCoordinator"/>.</param>
        public SearchService(DirectoryService directoryService, AppCoordinator appCoordinator, ShutdownHelper shutdownHelper)
        {
            this.directoryService = directoryService;
            this.appCoordinator = appCoordinator;
            this.shutdownHelper = shutdownHelper;

            // Keeps the box in step with the tree. Every change of the current directory
            // overwrites SearchText, including text the user is still typing.
            directoryService.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(directoryService.CurrentDirectoryFullName))
                {
                    SearchText = directoryService.CurrentDirectoryFullName;
                }
            };
        }

        /// <summary>
        /// Der Suchtext im Suchtextfeld.
        /// </summary>
        [ObservableProperty]
        private string searchText;

        /// <summary>
        /// Ereignis für das Markieren des gesamten Textes im Suchtextfeld.
        /// </summary>
        public event EventHandler SelectAllText;

        /// <summary>
        /// Der <see cref="RelayCommand"/>, um das <see cref="SearchService"/> über eine Fokussierung des Suchtextfeldes zu informieren.
        /// </summary>
        [RelayCommand]
        private void GotKeyboardFocus()
        {
            // This snapshot is retaken on every focus gain, so leaving the box with unchanged text
            // triggers no navigation.
            searchTextWhenGotFocus = SearchText;
        }

        /// <summary>
        /// Der <see cref="RelayCommand"/>, um das <see cref="SearchService"/> über die Taste Escape im Suchtextfeld zu informieren.
        /// </summary>
        /// <param name="e">Das <see cref="KeyEventArgs"/>-Argument.</param>
        [RelayCommand]
        private void KeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape restores the current node's path, not the focus snapshot. It then selects
                // all text so the next keystroke replaces it.
                SearchText = directoryService.CurrentNode.Directory.FullName;
                SelectAllText(this, EventArgs.Empty);
            }   
        }

        /// <summary>
        /// Der <see cref="RelayCommand"/>, um das <see cref="SearchService"/> über einen bevorstehenden Fokusverlust des Suchtextfeldes zu informieren.
        /// </summary>
        /// <param name="e">Das <see cref="KeyboardFocusChangedEventArgs"/>-Argument.</param>
        [RelayCommand]
        private void PreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Focus leaving the window, as to the message box below, is let go; else the message
            // box itself would raise this again.
            if (e.NewFocus != null && !Directory.Exists(SearchText))
            {
                MessageBox.Show($"Das Verzeichnis '{SearchText}' existiert nicht.", "Ungültiges Verzeichnis", MessageBoxButton.OK, MessageBoxImage.Error);
                // Marking the event handled cancels the focus change, so the keyboard stays in the
                // box while the path does not exist.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Der <see cref="RelayCommand"/>, um das <see cref="SearchService"/> über einen Fokusverlust des Suchtextfeldes zu informieren.
        /// </summary>
        [RelayCommand]
        private async Task LostFocus()
        {
            if (SearchText != searchTextWhenGotFocus)
            {
                if (Directory.Exists(SearchText))
                {
                    // The last node returned is the navigation target. An empty result leaves the
                    // current node unchanged.
                    var targetNode = (await directoryService.ExpandToDirectoryAsync(SearchText, shutdownHelper.ShutdownToken)).LastOrDefault();
                    if (targetNode != null)
                    {
                        await appCoordinator.ChangeNodeAsync(targetNode, true, shutdownHelper.ShutdownToken);
                    }
                }
                else
                {
                    MessageBox.Show($"Das Verzeichnis '{SearchText}' existiert nicht.", "Ungültiges Verzeichnis", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Falls back to the text from focus time, so the box does not keep a path that
                    // does not exist.
                    SearchText = searchTextWhenGotFocus;
                }
            }
        }
    }
}
