/*
 * Scrolls a TreeView until a node's row is reached, using row arithmetic rather than a container
 * lookup. BringIntoViewAsync takes the node's flat index from ExpandedNodes and estimates one row
 * height from realized collapsed containers. It jumps to index times height, then repeatedly reads
 * the topmost fully visible row and lets IndexCalc correct the offset. Each scroll forces a layout
 * pass, so the next read sees the new positions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sofa.Util.Collections;

namespace PhotoSpeedy.UI.TreeViewLib {
  internal class IterativeScroller<T> where T : class, IExpandableNode<T> {
    private TreeView treeView;
    private readonly ExpandedNodes<T> expandedNodes;

    public IterativeScroller(TreeView treeView) {
      this.treeView = treeView;
      this.expandedNodes = new ExpandedNodes<T>(this.treeView);
    }

    public async Task<bool> BringIntoViewAsync(T node) {
      var indexLast = expandedNodes.IndexOf(node);
      var height = GetLeafHeight(treeView);

      var startIndex = height * indexLast;

      // The listener is created before the first scroll and disposed on return. Its Found flag
      // ends the loop, and its Container gets the final BringIntoView.
      using var listener = new SelectedItemChangedListener(treeView);

      ScrollToVerticalOffset(startIndex);

      var indexCalc = new IndexCalc(indexLast);
      // At most 10 correction rounds run, and each one rescrolls to height times the bisected
      // index.
      for (int i = 0; i < 10 && !listener.Found; i++) {
        var visibleFirstItem = GetVisibleTreeViewItems().FirstOrDefault();
        // With no row fully in view there is nothing to correct from.
        if (visibleFirstItem == null)
          break;
        var lastIndex = expandedNodes.IndexOf(visibleFirstItem.DataContext as T);
        indexCalc.IndexMet(lastIndex);
        var calcIndex = indexCalc.Index;
        var offset = height * calcIndex;
        ScrollToVerticalOffset(offset);
        // Yields the UI thread between rounds so that queued work can run before Found is checked
        // again.
        await Task.Delay(100);
      }

      if (listener.Found)
        listener.Container!.BringIntoView();

      return listener.Found;
    }

    /// <summary>
    /// Takes the mode of the heights, so 18, 22, 22 gives 22. A tie keeps the height enumerated
    /// first. With no collapsed realized row the result is 0, which makes every offset 0.
    /// </summary>
    private static double GetLeafHeight(TreeView treeView) {
      // SortedLazyList: no sorting needed because it is already sorted. A collapsed row is one
      // line high, whatever it holds.
      var d = new SortedLazyList<double, int>();
      foreach (var container in GetAllContainers(treeView)) {
        if (!container.IsExpanded) {
          d[container.ActualHeight]++;
        }
      }
      double heightMode = 0;
      double modeCount = 0;
      foreach (var pair in d) {
        if (pair.Value > modeCount) {
          heightMode = pair.Key;
          modeCount = pair.Value;
        }
      }
      return heightMode;
    }

    private IEnumerable<TreeViewItem> GetVisibleTreeViewItems() {
      var scrollViewer = SearchScrollViewer(treeView);
      if (scrollViewer == null) {
        yield break;
      }

      double viewportTop = scrollViewer.VerticalOffset;
      double viewportBottom = viewportTop + scrollViewer.ViewportHeight;

      foreach (var container in GetAllContainers(treeView)) {
        var itemPosition = container.TransformToAncestor(treeView).Transform(new Point(0, 0));
        var itemTop = itemPosition.Y + scrollViewer.VerticalOffset;
        var itemBottom = itemTop + container.ActualHeight;

        // Adding VerticalOffset puts positions in content coordinates. Rows clipped at either edge
        // are skipped, and tree order makes the first row yielded the topmost.
        if (itemTop >= viewportTop && itemBottom <= viewportBottom) {
          yield return container;
        }
      }
    }

    private static IEnumerable<TreeViewItem> GetAllContainers(ItemsControl parentContainer) {
      for (int i = 0; i < parentContainer.Items.Count; i++) {
        // Only realized containers come back. Unrealized items give null and are skipped together
        // with their subtrees.
        var container = parentContainer.ItemContainerGenerator.ContainerFromIndex(i);
        if (container is TreeViewItem child) {
          yield return child;

          foreach (var nestedContainer in GetAllContainers(child)) {
            yield return nestedContainer;
          }
        }
      }
    }

    private void ScrollToVerticalOffset(double offset) {
      var scrollViewer = SearchScrollViewer(treeView);
      if (scrollViewer == null) {
        return;
      }
      scrollViewer.ScrollToVerticalOffset(offset);
      // Forces layout now, so that containers and positions read right after this call reflect the
      // new offset.
      scrollViewer.UpdateLayout();
    }

    private static ScrollViewer? SearchScrollViewer(DependencyObject? d) {
      if (d == null) {
        return null;
      }
      if (d is ScrollViewer scrollViewer)
        return scrollViewer;
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++) {
        var child = VisualTreeHelper.GetChild(d, i);
        var result = SearchScrollViewer(child);
        if (result != null)
          return result;
      }
      return null;
    }
  }
}
