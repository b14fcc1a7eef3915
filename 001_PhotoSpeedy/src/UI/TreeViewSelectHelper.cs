using Microsoft.Extensions.Logging;
using PhotoSpeedy.FileSystem;
using Sofa.Util.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoSpeedy.UI {
  /// <summary>
  /// Static helpers that locate a DirectoryNode among the expanded rows, then scroll or centre the
  /// tree on it.
  /// </summary>
  public static class TreeViewSelectHelper {
    public class TreeViewSelectHelperLog {
    }
    /// <summary>
    /// Must be assigned before any logging method runs, because it is used without a null check.
    /// </summary>
    public static ILogger<TreeViewSelectHelperLog> Logger { get; set; }

    /// <summary>
    /// Scrolls in two stages: a rough offset (row height × flattened index), then a correction from
    /// the item's real position. It returns without scrolling if the node is not among the expanded
    /// rows.
    /// </summary>
    public static async Task ScrollToNodeAsync(this TreeView treeView, DirectoryNode node) {
      // Traverse the tree to find the flattened index of the selected node
      int flattenedIndex = 0;
      int selectedIndex = -1;
      // The index counts rows above the node in display order: each parent comes before its
      // children, and collapsed subtrees are skipped.
      foreach (var currentNode in GetExpandedDirectoryNodes(treeView.Items.Cast<DirectoryNode>())) {
        if (currentNode == node) {
          selectedIndex = flattenedIndex;
          var item = await GetContainerFromItemAsync(treeView, currentNode);
          if (item != null) {
            item.BringIntoView();
            treeView.UpdateLayout();
            Logger.LogDebug($"No scrolling needed for {node}");
            break;
          }
        }
        flattenedIndex++;
      }

      // If the node wasn't found, return early
      if (selectedIndex == -1)
        return;

      // Row height is the most common ActualHeight among collapsed containers, which are one line
      // high. For example, heights 20, 20 and 24 give 20, and index 15 then gives an offset of 300.
      var d = new SortedLazyList<double, int>();
      foreach (var container in GetAllContainers(treeView)) {
        if (!container.IsExpanded) {
          d[container.ActualHeight]++;
        }
      }
      double heightMode = 0;
      double modeCount = 0;
      foreach (var pair in d) {
        // The comparison is strict, so on a tie the height enumerated first wins. If no container
        // qualifies, the height stays 0 and the rough scroll goes to the top.
        if (pair.Value > modeCount) {
          heightMode = pair.Key;
          modeCount = pair.Value;
        }
      }

      // Scroll to the approximate position using the estimated height
      ScrollToVerticalOffset(treeView, heightMode * selectedIndex);

      // Scroll to the final position to ensure accuracy
      await ScrollToFinalPositionAsync(treeView, node);
    }

    private static async Task ScrollToFinalPositionAsync(TreeView treeView, DirectoryNode node) {
      // Execute layout update to ensure actual positions
      treeView.UpdateLayout();

      // Find the TreeViewItem for the node
      var item = await GetContainerFromItemAsync(treeView, node);
      if (item != null) {
        // Update layout of the item to ensure accurate size and position
        item.UpdateLayout();

        // Find the ScrollViewer and scroll to the item's position
        var scrollViewer = FindScrollViewer(treeView);
        if (scrollViewer != null) {
          // Calculate the item's position in the tree
          var itemPosition = item.TransformToAncestor(treeView).Transform(new Point(0, 0));
          // The item's Y is relative to the visible area, so adding the current offset puts its
          // top at the viewport's top. For example, offset 300 and Y 40 give 340.
          var verticalOffset = scrollViewer.VerticalOffset + itemPosition.Y;

          // Scroll to the final position
          scrollViewer.ScrollToVerticalOffset(verticalOffset);
        }
      }
    }

    /// <summary>
    /// relativeOffset is a fraction of ExtentHeight: 0.5 with an extent of 2000 scrolls to 1000.
    /// </summary>
    public static void ScrollToVerticalRelativeOffset(TreeView treeView, double relativeOffset) {
      var scrollViewer = FindScrollViewer(treeView);
      Logger.LogDebug($"ScrollToVerticalRelativeOffset: {relativeOffset}");
      Logger.LogDebug($"- VerticalOffset: {scrollViewer?.VerticalOffset}");
      Logger.LogDebug($"- ViewportHeight: {scrollViewer?.ViewportHeight}");
      Logger.LogDebug($"- ExtentHeight: {scrollViewer?.ExtentHeight}");

      if (scrollViewer != null) {
        var previousExtentHeight = scrollViewer.ExtentHeight;
        bool repeat = true;
        while (repeat) {  // has to be done, cause scrollViewer.ExtentHeight can change during iterating
          Logger.LogDebug($"- ExtentHeight-Scroll: {scrollViewer.ExtentHeight}");
          var scrollPosition = relativeOffset * scrollViewer.ExtentHeight;
          Logger.LogDebug($"ScrollToVerticalOffset (from relativeOffset): {scrollPosition}");
          scrollViewer.ScrollToVerticalOffset(scrollPosition);
          treeView.UpdateLayout();
          // The loop ends only when two consecutive extent readings match after a layout pass.
          repeat = previousExtentHeight != scrollViewer.ExtentHeight;
          previousExtentHeight = scrollViewer.ExtentHeight;
        }
      }
    }

    public static void ScrollToVerticalOffset(TreeView treeView, double offset) {
      var scrollViewer = FindScrollViewer(treeView);
      Logger.LogDebug($"ScrollToVerticalOffset: {offset}");
      Logger.LogDebug($"- ViewportHeight: {scrollViewer?.ViewportHeight}");
      Logger.LogDebug($"- ExtentHeight: {scrollViewer?.ExtentHeight}");
      Logger.LogDebug($"- VerticalOffset: {scrollViewer?.VerticalOffset}");
      if (scrollViewer != null)
        scrollViewer.ScrollToVerticalOffset(offset);
      else
        Logger.LogDebug("scrollViewer null (not found)");
    }

    /// <summary>
    /// Centres the item: offset 340, viewport 400 and item height 20 give 340 − 200 + 10 = 150. It
    /// does nothing if the item has no generated container.
    /// </summary>
    public static void ScrollToElementCenter(TreeView treeView, object targetItem) {
      // Find the ScrollViewer in the TreeView
      var scrollViewer = FindScrollViewer(treeView);
      // Find the TreeViewItem for the target item
      var targetTreeViewItem = FindTreeViewItem(treeView, targetItem);

      if (scrollViewer != null && targetTreeViewItem != null) {
        // Get the position of the target item relative to the TreeView
        var itemPosition = targetTreeViewItem.TransformToAncestor(treeView).Transform(new Point(0, 0));
        var verticalOffset = itemPosition.Y + scrollViewer.VerticalOffset;

        // Calculate the scroll position to center the target item
        var offset = verticalOffset - (scrollViewer.ViewportHeight / 2) + (targetTreeViewItem.ActualHeight / 2);
        scrollViewer.ScrollToVerticalOffset(offset);
      }
    }

    /// <summary>
    /// Depth-first search that returns the first ScrollViewer found, including d itself.
    /// </summary>
    private static ScrollViewer? FindScrollViewer(DependencyObject? d) {
      if (d == null) {
        return null;
      }
      if (d is ScrollViewer scrollViewer)
        return scrollViewer;
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++) {
        var child = VisualTreeHelper.GetChild(d, i);
        var result = FindScrollViewer(child);
        if (result != null)
          return result;
      }
      return null;
    }

    /// <summary>
    /// Matches on DataContext and searches only generated containers, finishing each subtree before
    /// moving to the next sibling.
    /// </summary>
    private static TreeViewItem? FindTreeViewItem(ItemsControl container, object item) {
      if (container == null)
        return null;

      for (int i = 0; i < container.Items.Count; i++) {
        if (container.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem treeViewItem) {
          if (treeViewItem.DataContext == item)
            return treeViewItem;

          var result = FindTreeViewItem(treeViewItem, item);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Checks the direct children of parent first, then descends into each generated child. It
    /// returns null when no generated container holds the item.
    /// </summary>
    private static async Task<TreeViewItem?> GetContainerFromItemAsync(ItemsControl parent, object item) {
      var container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
      if (container != null) {
        return container;
      }

      foreach (var child in parent.Items) {
        var childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
        if (childContainer != null) {
          var foundContainer = await GetContainerFromItemAsync(childContainer, item);
          if (foundContainer != null) {
            return foundContainer;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Pre-order traversal; items without a generated container are skipped together with their
    /// subtrees.
    /// </summary>
    private static IEnumerable<TreeViewItem> GetAllContainers(ItemsControl parent) {
      for (int i = 0; i < parent.Items.Count; i++) {
        var container = parent.ItemContainerGenerator.ContainerFromIndex(i);
        if (container is TreeViewItem childContainer) {
          yield return childContainer;

          foreach (var nestedContainer in GetAllContainers(childContainer)) {
            yield return nestedContainer;
          }
        }
      }
    }

    /// <summary>
    /// Yields nodes in the same order as the displayed rows; children of collapsed nodes are left
    /// out.
    /// </summary>
    internal static IEnumerable<DirectoryNode> GetExpandedDirectoryNodes(IEnumerable<DirectoryNode> nodes) {
      foreach (DirectoryNode node in nodes) {
        yield return node;
        if (node.IsExpanded)
          foreach (var child in GetExpandedDirectoryNodes(node.Children)) {
            yield return child;
          }
      }
    }
  }
}
