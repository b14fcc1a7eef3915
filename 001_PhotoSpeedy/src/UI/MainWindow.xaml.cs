/*
 * Wires the main window's controls to the services. Key and text events that do not come from the
 * search box go to the directory key navigator; a key it leaves unhandled in normal mode then goes
 * on to the image key navigator. The search box's events go to the search service's commands, and
 * tree selections and the arrow buttons go to the coordinator and the image navigator. Async work
 * from the handlers runs through Run. The tree column's width is restored from the settings at
 * start, kept aside during full screen mode and saved at closing.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using PhotoSpeedy.Command.UI;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Helpers;
using PhotoSpeedy.Img;
using PhotoSpeedy.KeyNavigation;
using PhotoSpeedy.Search;
using PhotoSpeedy.Settings;

namespace PhotoSpeedy.UI;

/// <summary>
/// The folder tree with the search box beside the picture. Keys, the tree's selection and the
/// search box's events are passed on here to the navigators, the coordinator and the search.
/// </summary>
public partial class MainWindow : Window
{
    private readonly MainViewModel viewModel;
    private readonly AppSettings appSettings;
    private readonly SearchService searchService;
    private readonly AppCoordinator appCoordinator;
    private readonly ImageNavigator imageNavigator;
    private readonly ImageKeyNavigator imageKeyNavigator;
    private readonly DirectoryKeyNavigator directoryKeyNavigator;
    /// <summary>
    /// Passed to each coordinator and navigator call here that takes a token.
    /// </summary>
    private readonly CancellationToken shutdownToken;
    /// <summary>
    /// The tree column's width just before full screen mode set it to 0. It is used to restore the
    /// column and, while in full screen, as the width saved at closing.
    /// </summary>
    private double treeWidth;

    public MainWindow(MainViewModel viewModel, AppConstants appConstants, AppSettings appSettings, SearchService searchService,
        AppCoordinator appCoordinator, ImageNavigator imageNavigator, ImageKeyNavigator imageKeyNavigator,
        ShutdownHelper shutdownHelper, IServiceProvider services)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        this.appSettings = appSettings;
        this.searchService = searchService;
        this.appCoordinator = appCoordinator;
        this.imageNavigator = imageNavigator;
        this.imageKeyNavigator = imageKeyNavigator;
        shutdownToken = shutdownHelper.ShutdownToken;
        // The container can't give the window's own TreeView.
        directoryKeyNavigator = ActivatorUtilities.CreateInstance<DirectoryKeyNavigator>(services, directoryTree);

        Title = appConstants.Title;
        DataContext = viewModel;
        searchBox.DataContext = searchService;
        searchService.SelectAllText += (_, _) => searchBox.SelectAll();
        // The width is kept as invariant-culture text, so 250.5 parses the same under any locale.
        // Empty or unparsable text leaves the width from the XAML.
        if (double.TryParse(appSettings.DirectoryTreeWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out var width))
        {
            treeColumn.Width = new GridLength(width);
        }

        backwardButton.ToolTip = Properties.Resources.BackwardButtonTooltip;
        forwardButton.ToolTip = Properties.Resources.ForwardButtonTooltip;
        deleteButton.ToolTip = DeleteCommand.Tooltip;
        rotateButton.ToolTip = RotateCommand.Tooltip;
        undoButton.ToolTip = viewModel.UndoCommand.Tooltip;
        helpButton.ToolTip = HelpCommand.Tooltip;

        // Subscribed before any selection: the coordinator throws without a handler.
        appCoordinator.NodeSelectedAsync += node => Dispatcher.InvokeAsync(() => directoryTree.ScrollToNodeAsync(node)).Task.Unwrap();
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        directoryTree.Focus();

        // A start image from the command line, or the folder shown at the last exit.
        var lastImage = appSettings.LastImage;
        // With nothing stored there is nothing to select, and the tree keeps the focus with no
        // selection.
        if (string.IsNullOrEmpty(lastImage))
        {
            return;
        }

        // An existing file is opened as a picture. Anything else, including a path that no longer
        // exists, is handed on as a folder.
        if (File.Exists(lastImage))
        {
            Run(() => appCoordinator.SelectImageAsync(new ImageFile(new FileInfo(lastImage)), shutdownToken));
        }
        else
        {
            Run(() => appCoordinator.SelectDirectoryAsync(new DirectoryInfo(lastImage), shutdownToken));
        }
    }

    private void Window_Closing(object? sender, CancelEventArgs e)
    {
        // In full screen the column is 0 wide, so the width saved on entering it is stored
        // instead.
        var width = viewModel.FullScreenMode ? treeWidth : treeColumn.ActualWidth;
        appSettings.DirectoryTreeWidth = width.ToString(CultureInfo.InvariantCulture);
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(MainViewModel.FullScreenMode))
        {
            return;
        }

        if (viewModel.FullScreenMode)
        {
            // The picture alone on the whole screen.
            treeWidth = treeColumn.ActualWidth;
            treeColumn.Width = new GridLength(0);
            splitterColumn.Width = new GridLength(0);
            treePanel.Visibility = Visibility.Collapsed;
            toolBar.Visibility = Visibility.Collapsed;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Normal; // a maximized window covers the task bar only when maximized anew
            WindowState = WindowState.Maximized;
        }
        else
        {
            // The splitter column gets back its width of 5, and the tree gets the width it had
            // before full screen.
            treeColumn.Width = new GridLength(treeWidth);
            splitterColumn.Width = new GridLength(5);
            treePanel.Visibility = Visibility.Visible;
            toolBar.Visibility = Visibility.Visible;
            WindowStyle = WindowStyle.SingleBorderWindow;
            WindowState = WindowState.Normal;
        }
    }

    /// <summary>
    /// Compared by reference with the search box itself. Keys typed there are left to the SearchBox
    /// handlers below.
    /// </summary>
    private bool FromSearchBox(RoutedEventArgs e) => e.OriginalSource == searchBox;

    /// <summary>
    /// Any TextBox as the origin is reported as TextBox, and everything else as TreeView.
    /// </summary>
    private static DirectoryKeyControlType ControlType(RoutedEventArgs e)
        => e.OriginalSource is TextBox ? DirectoryKeyControlType.TextBox : DirectoryKeyControlType.TreeView;

    /// <summary>
    /// Runs the work of an event handler. Work that a newer step cancelled (a picture's loads give
    /// way to the next picture's) just ends.
    /// </summary>
    private static async void Run(Func<Task> work)
    {
        // As an async void method it returns to the caller at the first await. Any exception other
        // than OperationCanceledException is raised on the UI thread's synchronization context.
        try
        {
            await work();
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Preview events tunnel through the window before the search box gets them, so the search
        // box is excluded here explicitly.
        if (FromSearchBox(e))
        {
            return;
        }

        Run(async () =>
        {
            await directoryKeyNavigator.HandlePreviewKeyDownAsync(ControlType(e), e, shutdownToken);
            // The image key navigator gets the key only when the directory navigator left it
            // unhandled and is in Normal mode, so one key press does not act in both places.
            if (!e.Handled && directoryKeyNavigator.NavigatorMode == DirectoryKeyNavigatorMode.Normal)
            {
                await imageKeyNavigator.HandleKeyDownAsync(e);
            }
        });
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // KeyDown bubbles up after the preview pass, for keys that no element on the way handled.
        if (!FromSearchBox(e))
        {
            Run(() => directoryKeyNavigator.HandleKeyDownAsync(ControlType(e), e, shutdownToken));
        }
    }

    private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (!FromSearchBox(e))
        {
            Run(() => directoryKeyNavigator.HandlePreviewTextInputAsync(e, shutdownToken));
        }
    }

    /// <summary>
    /// A selection by arrow key or mouse; one made by the coordinator is current already.
    /// </summary>
    private void DirectoryTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // Comparing with CurrentNode stops a selection made by the coordinator from being passed
        // back to it. selectNode: false is used because the tree already shows the node.
        if (e.NewValue is DirectoryNode node && node != viewModel.DirectoryService.CurrentNode)
        {
            Run(() => appCoordinator.ChangeNodeAsync(node, selectNode: false, shutdownToken));
        }
    }

    /// <summary>
    /// The navigator's methods match Func&lt;Task&gt;, so they are passed as method groups.
    /// </summary>
    private void BackwardButton_Click(object sender, RoutedEventArgs e) => Run(imageNavigator.BackwardAsync);

    private void ForwardButton_Click(object sender, RoutedEventArgs e) => Run(imageNavigator.ForwardAsync);

    /// <summary>
    /// The search service's commands are executed directly, without a CanExecute check.
    /// </summary>
    private void SearchBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => searchService.GotKeyboardFocusCommand.Execute(null);

    private void SearchBox_KeyDown(object sender, KeyEventArgs e) => searchService.KeyDownCommand.Execute(e);

    private void SearchBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => searchService.PreviewLostKeyboardFocusCommand.Execute(e);

    private void SearchBox_LostFocus(object sender, RoutedEventArgs e) => searchService.LostFocusCommand.Execute(null);
}
