/*
 * Scrolls a WPF TreeView to show a given data node. It first looks for that node's container among
 * the containers already generated; only if none is found does it run an IterativeScroller and
 * then look again. GetContainerFromItem does the search depth-first, going down through child
 * containers.
 */
using System.Windows.Controls;

namespace PhotoSpeedy.UI.TreeViewLib
{
    public static class TreeViewSelectHelper2
    {
        public static async Task<bool> BringIntoViewAsync<T>(this TreeView treeView, T node) where T : class, IExpandableNode<T>
        {
            if (treeView.BringIntoViewDirectly(node))
            {
                return true;
            }

            var scroller = new IterativeScroller<T>(treeView);
            await scroller.BringIntoViewAsync(node);
            // This second lookup decides the result, so false means no container was found even
            // after the scroller ran.
            return treeView.BringIntoViewDirectly(node);
        }

        public static bool BringIntoViewDirectly<T>(this TreeView treeView, T node)
        {
            var treeViewItem = GetContainerFromItem(treeView, node);
            if (treeViewItem != null)
            {
                treeViewItem.BringIntoView();
                // UpdateLayout forces a layout pass now, so the scroll is applied before the
                // caller continues.
                treeView.UpdateLayout();
                return true;
            }

            return false;
        }

        public static TreeViewItem GetContainerFromItem(ItemsControl parentContainer, object dataObject)
        {
            var container = parentContainer.ItemContainerGenerator.ContainerFromItem(dataObject) as TreeViewItem;
            if (container != null)
            {
                return container;
            }

            foreach (var item in parentContainer.Items)
            {
                // Only items that have a container can be searched; items whose container is null
                // are skipped.
                var childContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (childContainer != null)
                {
                    var foundContainer = GetContainerFromItem(childContainer, dataObject);
                    if (foundContainer != null)
                    {
                        return foundContainer;
                    }
                }
            }

            return null;
        }
    }
}
