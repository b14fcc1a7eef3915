using System.Windows;
using System.Windows.Controls;

namespace PhotoSpeedy.UI.TreeViewLib;

/// <summary>
/// Sees the selected node's container appear while the tree scrolls: a TreeViewItem raises Selected
/// when it is realized selected.
/// </summary>
internal sealed class SelectedItemChangedListener : IDisposable
{
    private readonly TreeView treeView;

    public SelectedItemChangedListener(TreeView treeView)
    {
        this.treeView = treeView;
        treeView.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnSelected));
    }

    public bool Found { get; private set; }

    public TreeViewItem? Container { get; private set; }

    private void OnSelected(object sender, RoutedEventArgs e)
    {
        Container = e.OriginalSource as TreeViewItem;
        Found = Container != null;
    }

    public void Dispose() => treeView.RemoveHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnSelected));
}
