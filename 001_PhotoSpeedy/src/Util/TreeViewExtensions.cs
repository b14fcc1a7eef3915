using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.UI.TreeViewLib;

namespace PhotoSpeedy.Util;

public static class TreeViewExtensions
{
    /// <summary>
    /// Each expanded row's item, in display order, with its realized TreeViewItem; rows without one
    /// are left out.
    /// </summary>
    public static IEnumerable<(T, TreeViewItem)> GetExpandedItems<T>(this TreeView treeView) where T : IExpandableNode<T>
    {
        foreach (var item in new ExpandedNodes<T>(treeView))
        {
            if (TreeViewSelectHelper2.GetContainerFromItem(treeView, item!) is { } container)
            {
                yield return (item, container);
            }
        }
    }

    public static DirectoryNode? GetParentOf(this TreeView treeView, DirectoryNode? node)
        => (treeView.ItemsSource as ObservableCollection<DirectoryNode>)?.GetParentOf(node!);

    /// <summary>
    /// The first visual descendant of that type, depth first.
    /// </summary>
    public static T? FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if ((child as T ?? child.FindVisualChild<T>()) is { } found)
            {
                return found;
            }
        }
        return null;
    }
}
