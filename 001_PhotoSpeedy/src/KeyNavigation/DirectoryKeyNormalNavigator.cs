/*
 * Handles keys for the folder tree in its normal mode. Plain keys expand a folder, leave or toggle
 * full screen, start renaming, mark an image or search again, and modified keys delete files or
 * folders, jump between nodes, open Explorer, rotate, undo or open the export dialog. Changes to
 * files run as commands through commandOp, so Ctrl+Z can undo them, and node changes go through
 * appCoordinator.ChangeNodeAsync. Typed text fills a keystroke buffer that drives a wrap-around
 * name search over the expanded nodes. That search shares startNode and wordStartNode with F3.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoSpeedy.Command;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Img;
using PhotoSpeedy.UI;
using PhotoSpeedy.Util;
using Sofa.Util.IO;

namespace PhotoSpeedy.KeyNavigation;

public class DirectoryKeyNormalNavigator : DirectoryKeyNavigatorBase, IDirectoryKeyNavigator
{
    private readonly CommandOp commandOp;
    private readonly ImageMetadataStore imageMetadataStore;
    private readonly DirectoryService directoryService;
    private readonly DialogService dialogService;
    private readonly MainViewModel mainViewModel;
    private readonly ExportViewModel exportViewModel;
    private readonly KeystrokeAdder keystrokeAdder = new();
    private readonly AppCoordinator appCoordinator;
    /// <summary>
    /// Search state kept across key events: startNode is where the next search begins, and
    /// wordStartNode is the node selected when the current search word began.
    /// </summary>
    private DirectoryNode? startNode;
    private DirectoryNode? wordStartNode;


    public DirectoryKeyNormalNavigator(TreeView treeView, AppCoordinator appCoordinator, CommandOp commandOp, ImageMetadataStore imageMetadataStore, DirectoryService directoryService, DialogService dialogService, MainViewModel mainViewModel, ExportViewModel exportViewModel) : base(treeView)
    {
        this.commandOp = commandOp;
        this.imageMetadataStore = imageMetadataStore;
        this.directoryService = directoryService;
        this.dialogService = dialogService;
        this.mainViewModel = mainViewModel;
        this.exportViewModel = exportViewModel;
        this.appCoordinator = appCoordinator;
    }

    public async Task HandlePreviewKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e,
        CancellationToken cancellationToken)
    {
        // Null is ignored, so a missing sibling or an empty tree leaves the selection as it is.
        async Task NavigateToNode(DirectoryNode? node)
        {
            if (node != null)
            {
                await appCoordinator.ChangeNodeAsync(node, true, cancellationToken);
            }
        }

        // Only one branch of this chain acts on an event. The Delete, navigation, Explorer and
        // export blocks below are separate checks on the same event.
        if (e.Key == Key.Enter && e.NoModifiers())
        {
            e.Handled = true;
            if (SelectedNode != null)
            {
                SelectedNode.IsExpanded = !SelectedNode.IsExpanded;
            }
        }
        else if (e.Key == Key.Escape && e.NoModifiers())
        {
            e.Handled = true;
            if (mainViewModel.FullScreenMode)
            {
                mainViewModel.FullScreenMode = false;
            }
        }
        else if (e.Key == Key.F2 && e.NoModifiers())
        {
                e.Handled = true;
                if (SelectedNode is { } selNode)
                {
                    // Besides setting IsEditing, this finds the visual container of the selected
                    // node among the expanded items and focuses the TextBox inside it, so typing
                    // goes straight into the name.
                    selNode.IsEditing = true;
                    var selectedItem = treeView.GetExpandedItems<DirectoryNode>()
                        .FirstOrDefault(item => item.Item1 == selNode);
                    var textBox = selectedItem.Item2.FindVisualChild<TextBox>();
                    textBox.Focus();
                }
        }
        else if (e.Key == Key.F3 && e.NoModifiers())
        {
                e.Handled = true;
                await SearchNextNode(cancellationToken);
        }
        else if (e.Key == Key.F11 && e.NoModifiers())
        {
                e.Handled = true;
                mainViewModel.FullScreenMode = !mainViewModel.FullScreenMode;
        }
        else if (e.Key == Key.Space && e.NoModifiers())
        {
                e.Handled = true;
                // Space toggles the mark on the current image. Shift+Ctrl+S exports marked images,
                // and RefreshImage redraws the image afterwards.
                if (SelectedNode?.ImageIterator?.Current is { } curImage)
                {
                    curImage.IsSelected = !curImage.IsSelected;
                }
                SelectedNode?.ImageIterator?.RefreshImage();
        }

        // Delete
        if (e.Key == Key.Delete)
        {
            e.Handled = true;
            var node = SelectedNode;
            // The path is assigned inside the conditions below, so the error message can name the
            // path that failed. It stays null if the failure comes before that.
            string? filePath = null;
            try
            {
                if (e.NoModifiers())
                {
                    // Plain Delete removes only the current image file, through a command that
                    // Ctrl+Z can undo.
                    if ((filePath = node?.ImageIterator?.Current?.FullName) != null )
                    {
                        var file = new FileInfo(filePath);
                        await commandOp.DoAsync(new DeleteFileCommand(file, appCoordinator, directoryService), cancellationToken);
                    }
                }
                else if (e.PressedExactly(ModifierKeys.Control))
                {
                    if ((filePath = node?.Directory?.FullName) != null )
                    {
                        DirectoryNode? newNodeSel = null;
                        // Walks the expanded nodes in display order and keeps the one just before
                        // the folder being deleted as the next selection. For example, with order
                        // A, B, C, deleting B selects A. If the folder is the first entry, the
                        // tree's first entry is used instead. If the folder is never found, the
                        // loop ends on the last expanded node.
                        foreach (var childNode in directoryService.DirectoryTree.GetExpandedNodes())
                        {
                            if (childNode.Directory.EqualByName(node!.Directory))
                            {
                                break;
                            }
                            newNodeSel = childNode;
                        }
                        newNodeSel ??= directoryService.DirectoryTree.FirstOrDefault();
                        // The next selection is chosen before the delete runs, while the folder
                        // can still be found in the tree.
                        await commandOp.DoAsync(new DeleteDirectoryCommand(new DirectoryInfo(filePath), appCoordinator, directoryService), cancellationToken);
                        if (newNodeSel != null)
                        {
                            await appCoordinator.ChangeNodeAsync(newNodeSel, true, cancellationToken);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show($"'{filePath}' kann nicht gelöscht werden: {exc.Message}", "Fehler beim Löschen",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Navigation
        if (e.PressedExactly(ModifierKeys.Shift))
        {
            // Shift+Home and Shift+End go to the first or last child of the selected node's
            // parent. If no parent is found, nothing changes.
            if (e.Key == Key.Home)
            {
                e.Handled = true;
                var cur = SelectedNode;
                var parent = treeView.GetParentOf(cur);
                await NavigateToNode(parent?.Children.FirstOrDefault());
            }
            if (e.Key == Key.End)
            {
                e.Handled = true;
                var cur = SelectedNode;
                var parent = treeView.GetParentOf(cur);
                await NavigateToNode(parent?.Children.LastOrDefault());
            }
        }
        if (e.PressedExactly(ModifierKeys.Control))
        {
            // Ctrl+Home goes to the tree's first top-level entry. Ctrl+End goes to the last
            // expanded node, the bottom row of the tree.
            if (e.Key == Key.Home)
            {
                e.Handled = true;
                await NavigateToNode(directoryService.DirectoryTree.FirstOrDefault());
            }

            if (e.Key == Key.End)
            {
                e.Handled = true;
                await NavigateToNode(directoryService.DirectoryTree.GetExpandedNodes().LastOrDefault());
            }
        }

        // Explorer
        if (e.PressedExactly(ModifierKeys.Control))
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                var selection = SelectedNode;
                // The current image is used when there is one, so Explorer opens with that file
                // selected. Otherwise the folder itself is selected.
                var explorerSelection = selection?.ImageIterator?.Current?.FullName ?? selection?.Directory.FullName;
                if (explorerSelection != null )
                {
                    // The /select switch opens the containing folder with the item highlighted.
                    // The quotes keep a path with spaces as one argument.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = $"/select,\"{explorerSelection}\"",
                        UseShellExecute = false
                    });
                }
            }

            if (e.Key == Key.R)
            {
                e.Handled = true;
                try
                {
                    if (SelectedNode?.ImageIterator?.Current is { } file)
                    {
                        // Ctrl+R rotates the current image through an undoable command that gets
                        // the metadata store and the folder's image iterator.
                        await commandOp.DoAsync(new RotateImageCommand(file, imageMetadataStore,
                            SelectedNode.ImageIterator), cancellationToken);
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show($"Operation kann nicht ausgeführt werden: {exc.Message}", "Fehler",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (e.Key == Key.Z)
            {
                e.Handled = true;
                try
                {
                    // Ctrl+Z undoes the last command run through commandOp, such as a delete or a
                    // rotation. Failures are shown in a message box rather than passed on.
                    await commandOp.UndoAsync(cancellationToken);
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show($"Operation kann nicht rückgängig gemacht werden: {exc.Message}", "Fehler",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        if (e.PressedExactly(ModifierKeys.Shift, ModifierKeys.Control))
        {
            if (e.Key == Key.S)
            {
                e.Handled = true;
                // The export folder name is taken from the selected node. The files are the images
                // of that folder marked with Space.
                exportViewModel.ExportFolderName = SelectedNode!.Name;
                exportViewModel.ExportImagesFiles = SelectedNode.ImageIterator.ImageFiles.Where(file => file.IsSelected)
                    .ToArray();
                // If no images are marked, only the current image is exported; a folder without
                // images has none.
                if (exportViewModel.ExportImagesFiles.Length == 0 && SelectedNode.ImageIterator.Current is { } current)
                {
                    exportViewModel.ExportImagesFiles = [current];
                }
                dialogService.ShowExportDialog(exportViewModel);
            }
        }
    }

    public Task HandleKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e,
        CancellationToken cancellationToken)
    {
        // Nothing is done on KeyDown; this navigator acts only on the preview events.
        return Task.CompletedTask;
    }

    public async Task HandlePreviewTextInputAsync(TextCompositionEventArgs e, CancellationToken cancellationToken)
    {
        // Only text typed without modifiers starts a search. It is marked handled so it goes no
        // further.
        if (KeyboardExtensions.NoModifiers())
        {
            e.Handled = true;
            // Once the keystroke buffer has timed out, a new search word begins, so the search is
            // anchored at the node selected right now. Every keystroke of the word searches from
            // that anchor; only F3 goes on from the last match.
            if (keystrokeAdder.TimedOut)
            {
                wordStartNode = SelectedNode;
            }
            startNode = wordStartNode;

            keystrokeAdder.Add(e.Text);
            await SearchNextNode(cancellationToken);
        }
    }

    private async Task SearchNextNode(CancellationToken cancellationToken)
    {
        // Each search runs over the expanded nodes in display order, starting just after startNode
        // and wrapping around. The first candidate is therefore the next node below the anchor,
        // and the anchor itself comes last.
        var enumerable = ItemsAroundFrom(directoryService.DirectoryTree.GetExpandedNodes().ToArray(),
            node => node == startNode);

        // 1. Check all nodes starting with the combined special keys (e.g. `-` + `-` -> `--...`) case-insensitive
        // 2. Check all nodes starting with the same key (e.g. `c` + `c` -> `cc...` else start at first match that starts with the same key) case-insensitive
        // 3. Check all nodes containing the same key (e.g. `t` + `c` -> `...tc...`) case-insensitive

        var nodesStartingWithSpecialKeys =
            enumerable.Where(node => node.Name.StartsWith(keystrokeAdder.AddedKeys, StringComparison.OrdinalIgnoreCase));
        // When the same key is typed repeatedly, the count picks the n-th node starting with that
        // key. For example, "c","c","c" skips 2 matches and lands on the third "c..." node. The
        // Skip is relative to startNode: the node where the word began, or for F3 the last match.
        var nodesStartingWithSameKeyOnly =
            keystrokeAdder.SameKeysOnly ? enumerable.Where(node => node.Name.StartsWith(keystrokeAdder.SameKey, StringComparison.OrdinalIgnoreCase)).Skip(keystrokeAdder.SameKeysCount - 1) : [];
        // A name that contains the typed keys anywhere is the last resort.
        var nodesContainingSpecialKeys =
            enumerable.Where(node => node.Name.Contains(keystrokeAdder.AddedKeys, StringComparison.OrdinalIgnoreCase));
        // Where and Concat are lazy, so FirstOrDefault stops at the first hit in priority order,
        // and later groups are searched only when earlier ones have none. For example, with nodes
        // alpha, beta, cat, card, dog and startNode beta, typing "c" walks cat, card, dog, alpha,
        // beta and selects cat.
        var matchingNode = nodesStartingWithSpecialKeys.Concat(nodesStartingWithSameKeyOnly)
            .Concat(nodesContainingSpecialKeys).FirstOrDefault();
        if (matchingNode != null)
        {
            await appCoordinator.ChangeNodeAsync(matchingNode, true, cancellationToken);
            // Storing the match lets F3 continue after it. The next typed character resets
            // startNode to wordStartNode.
            startNode = matchingNode;
        }
    }

    /// <summary>
    /// True for letters, top-row digits and numpad digits, and for minus, plus, period, comma and
    /// space. Every other key returns false.
    /// </summary>
    private static bool IsPathCharacter(Key key)
    {
        if (key >= Key.A && key <= Key.Z)
            return true;
        if (key >= Key.D0 && key <= Key.D9)
            return true;
        if (key >= Key.NumPad0 && key <= Key.NumPad9)
            return true;

        return key switch
        {
            Key.OemMinus => true,
            Key.OemPlus => true,
            Key.OemPeriod => true,
            Key.OemComma => true,
            Key.Space => true,
            _ => false
        };
    }

    /// <summary>
    /// Yields every item once, beginning with the item after the first one that matches the
    /// predicate and wrapping around to the start. An empty array yields nothing.
    /// </summary>
    private static IEnumerable<T> ItemsAroundFrom<T>(T[] items, Predicate<T> isNodeBeforeFirstItem)
    {
        var firstItemIndex = -1;
        for (var index = 0; index < items.Length; index++)
        {
            if (isNodeBeforeFirstItem.Invoke(items[index]))
            {
                firstItemIndex = index;
                break;
            }
        }
        // When nothing matches, -1 becomes 0 and the items come in their plain order. A match at
        // the last index wraps to 0 through the modulo.
        firstItemIndex++;
        for (var offset = 0; offset < items.Length; offset++)
        {
            // For example, with 4 items and a match at index 1, this yields indexes 2, 3, 0, 1.
            yield return items[(firstItemIndex + offset) % items.Length];
        }
    }
}
