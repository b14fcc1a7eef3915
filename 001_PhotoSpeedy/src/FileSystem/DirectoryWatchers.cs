using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using Sofa.FileWatch;
using Sofa.Util;
using Sofa.Util.IO;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.Util;

namespace PhotoSpeedy.FileSystem
{
    public class DirectoryWatchers : ObservableObject
    {
        private readonly DirectoryService directoryService;
        private readonly AppCoordinator appCoordinator;
        private readonly WatchersHelper watcherHelper;

        // ctor
        public DirectoryWatchers(DirectoryService directoryService, WatcherService watchers, AppCoordinator appCoordinator)
        {
            this.directoryService = directoryService;
            this.appCoordinator = appCoordinator;
            // This query is lazy, so each time the helper enumerates it, the set reflects the tree
            // at that moment. The IsExpanded test repeats what the walk already does, and the
            // current node counts only when it sits in an expanded branch. The walk's null
            // placeholders are passed over.
            var expandedDirectories = directoryService.DirectoryTree.GetExpandedNodes().Where(node => node != null && (node.IsExpanded || node == directoryService.CurrentNode));

            watcherHelper = new WatchersHelper(watchers, expandedDirectories);

            watchers.Created += OnCreated;
            watchers.Changed += OnChanged;
            watchers.Deleted += OnDeleted;
            watchers.Moved += OnMoved;

            // Every expand, path change or current-node change in the service reaches the helper's
            // refresh.
            directoryService.RefreshWatchersAsync += watcherHelper.RefreshAsync;
        }



        private void OnCreated(object sender, ChangedFileEvent e)
        {
            if (e.Type == ChangedFileType.Directory)
            {
                var createdDirectory = new DirectoryInfo(e.FullPath);
                DirectoryCreated(createdDirectory);
            }
            else if (e.Type == ChangedFileType.File)
            {
                var createdFile = new FileInfo(e.FullPath);
                // The image list is updated only when the file's folder has a node in an expanded
                // branch.
                FindNodeByPath(createdFile.Directory)?.ImageIterator?.FileCreated(createdFile);
            }
        }

        public DirectoryNode? DirectoryCreated(DirectoryInfo directory)
        {
            DirectoryNode? node = null;

            // Find parent in the tree and add the new subdirectory. A parent whose subfolders are
            // not read yet reads the new one when it is first expanded.
            var parentNode = FindNodeByPath(directory.Parent);
            if (parentNode != null && !parentNode.Children.Contains(null))
            {
                DispatcherHelper.Invoke(() =>
                {
                    node = directoryService.CreateDirectoryNode(directory);

                    InsertSorted(parentNode.Children, node);
                });
            }
            return node ;
        }

        private void OnChanged(object sender, ChangedFileEvent e)
        {
            if (e.Type == ChangedFileType.File)
            {
                var changedFile = new FileInfo(e.FullPath);
                FindNodeByPath(changedFile.Directory)?.ImageIterator?.FileChanged(changedFile);
            }
        }

        /// <summary>
        /// Run in the dispatcher thread
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="node"></param>
        private static void InsertSorted(ObservableCollection<DirectoryNode> collection, DirectoryNode node)
        {
            int index = 0;
            int CompareNodes() => string.Compare(collection[index].Directory.FullName, node.Directory.FullName, StringComparison.OrdinalIgnoreCase);

            while (index < collection.Count && CompareNodes() < 0)
            {
                index++;
            }

            if (index < collection.Count && collection[index].Directory.EqualByName(node.Directory))
                return;

            collection.Insert(index, node);
        }


        private void OnDeleted(object sender, ChangedFileEvent e)
        {
            // Delete events carry no type here, so the path is first treated as a folder. If no
            // child node matches, it is taken as a file of the parent folder.
            var directory = new DirectoryInfo(e.FullPath);
            var parentNode = FindNodeByPath(directory.Parent);

            if (parentNode is null)
            {
                return;
            }

            var node = FindNodeByPath(directory, parentNode.Children);
            if (node is not null)
            {
                DispatcherHelper.Invoke(() =>
                {
                    // The previous node has to be found before the removal, while the deleted node
                    // is still in the walk.
                    var nodeBefore = GetNodeBefore(node);

                    parentNode.Children.Remove(node);

                    // Only when the current folder was the deleted one or lay inside it, selection
                    // moves to the node shown just above the deleted one. This call is not awaited.
                    if (nodeBefore is not null && !directoryService.DirectoryTree.GetExpandedNodes().Contains(directoryService.CurrentNode))
                    {
                        appCoordinator.ChangeNodeAsync(nodeBefore, true, CancellationToken.None);
                    }
                });
            }
            else
            {
                parentNode.ImageIterator?.FileDeleted(new FileInfo(e.FullPath));
            }
        }

        private DirectoryNode GetNodeBefore(DirectoryNode node)
        {
            DirectoryNode beforeNode = null;
            foreach (var testNode in directoryService.DirectoryTree.GetExpandedNodes())
            {
                if (testNode == node)
                    return beforeNode;

                beforeNode = testNode;
            }
            return null;
        }

        private void OnMoved(object sender, ChangedFileEvent e)
        {
            if (e.Type == ChangedFileType.Directory)
            {
                var firstDir = new DirectoryInfo(e.FirstFullPath);
                var secondDir = new DirectoryInfo(e.FullPath);


                var node = FindNodeByPath(firstDir);

                if (node is null)
                {
                    return;
                }

                DispatcherHelper.Invoke(() =>
                {
                    // A node already at the new path is left alone, so a rename made through the
                    // tree does not run twice.
                    node.Directory = new DirectoryInfo(e.FullPath);
                }
                );
            }
            else if (e.Type == ChangedFileType.File)
            {
                var oldFile = new FileInfo(e.FirstFullPath);
                var newFile = new FileInfo(e.FullPath);

                // A file move counts as a delete in the old folder and a create in the new one, so
                // moves between folders update both lists.
                FindNodeByPath(oldFile.Directory)?.ImageIterator?.FileDeleted(oldFile);
                FindNodeByPath(newFile.Directory)?.ImageIterator?.FileCreated(newFile);

            }
        }

        public DirectoryNode? FindNodeByPath(DirectoryInfo directory, ObservableCollection<DirectoryNode> directoryTree = null)
        {
            directoryTree ??= directoryService.DirectoryTree;

            return DirectoryTreeExtensions.GetExpandedNodes(directoryTree).FirstOrDefault(node => node?.Directory?.EqualByName(directory) ?? false);
        }
    }
}
