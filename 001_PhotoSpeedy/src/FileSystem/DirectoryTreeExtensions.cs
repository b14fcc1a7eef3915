/*
 * Walks the folder tree held in nested Children collections. GetExpandedNodes lists nodes lazily,
 * depth first, each before its children, and enters only expanded branches. GetParentOf searches
 * every branch, expanded or not, for the node whose Children hold a given child.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace PhotoSpeedy.FileSystem
{
    public static class DirectoryTreeExtensions
    {
        public static IEnumerable<DirectoryNode> GetExpandedNodes(this ObservableCollection<DirectoryNode> directoryTree)
        {
            foreach (var node in directoryTree)
            {
                // Each node is yielded, including null placeholders, even when its own children
                // are skipped.
                yield return node;
                if (node != null && node.IsExpanded)
                {
                    foreach (var child in GetExpandedNodes(node.Children))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parent of the specified child node in the directory tree, or null if not found.
        /// </summary>
        /// <param name="directoryTree"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static DirectoryNode? GetParentOf(this ObservableCollection<DirectoryNode> directoryTree, DirectoryNode child)
        {
            if (child is null)
            {
                return null;
            }

            foreach (var node in directoryTree)
            {
                // A direct match is found at this level before the search goes deeper.
                if (node?.Children is not null && node.Children.Contains(child))
                {
                    return node;
                }
                // The depth-first search returns the first parent found in an earlier subtree.
                var parent = node?.Children?.GetParentOf(child);
                if (parent is not null)
                {
                    return parent;
                }
            }
            return null;
        }
    }
}
