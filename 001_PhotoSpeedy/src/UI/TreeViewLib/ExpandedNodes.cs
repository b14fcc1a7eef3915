/*
 * Lists a TreeView's rows in the order they appear on screen. It walks depth-first, putting each
 * node before its children, and goes into the children of expanded nodes only. Items are read
 * afresh on each enumeration, and IndexOf turns that order into a flat row number.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoSpeedy.UI.TreeViewLib {
  public class ExpandedNodes<T> : IEnumerable<T> where T : IExpandableNode<T> {
    private TreeView treeView;
    public ExpandedNodes(TreeView treeView) {
      this.treeView = treeView;
    }
    private static IEnumerable<T> GetExpandedNodes(IEnumerable<T> nodes) {
      foreach (T node in nodes) {
        yield return node;
        if (node.IsExpanded)
          foreach (var child in GetExpandedNodes(node.Children)) {
            yield return child;
          }
      }
    }
    public IEnumerator<T> GetEnumerator() {
      return GetExpandedNodes(treeView.Items.Cast<T>()).GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    /// <summary>
    /// This is a linear scan using Equals. A node under a collapsed ancestor is never reached and
    /// gives -1.
    /// </summary>
    public int IndexOf(T node) {
      int index = 0;
      foreach (T item in this) {
        if (item.Equals(node)) {
          return index;
        }
        index++;
      }
      return -1; // Return -1 if the node is not found
    }
  }
}
