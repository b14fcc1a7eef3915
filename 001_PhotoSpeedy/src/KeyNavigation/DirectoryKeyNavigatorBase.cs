/*
 * Shares the tree view with navigators and exposes its selection as a DirectoryNode, which is null
 * if nothing is selected or the item is another type.
 */
using PhotoSpeedy.FileSystem;
using System.Windows.Controls;

namespace PhotoSpeedy.KeyNavigation
{
    public class DirectoryKeyNavigatorBase(TreeView treeView)
    {
        protected readonly TreeView treeView = treeView;

        protected DirectoryNode SelectedNode
        {
            get => this.treeView.SelectedItem as DirectoryNode;
        }
    }
}
