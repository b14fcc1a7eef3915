/*
 * Keeps the folder tree for the browser: at construction it adds a root node for each ready drive,
 * and it creates every node so that its loading, renaming and expansion feed back here. Child
 * nodes start with one null placeholder and are read from disk only when first expanded, so
 * lookups see only loaded branches. ExpandToDirectoryAsync walks and expands the tree from a drive
 * root down to a target path. Changes to CurrentNode, to node expansion and to node folders all
 * raise RefreshWatchersAsync so that subscribers can rebuild what they watch.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using PhotoSpeedy.Util;
using Sofa.Util;
using Sofa.Util.IO;

namespace PhotoSpeedy.FileSystem
{
    public class DirectoryService : ObservableObject
    {
        private readonly ILogger<DirectoryService> logger;

        public DirectoryService(ILogger<DirectoryService> logger)
        {
            this.logger = logger;
            // The tree is filled here, so drives that become ready later do not appear.
            PopulateDirectoryTree();
        }

        private DirectoryNode currentNode;

        public DirectoryNode CurrentNode
        {
            get => currentNode;
            set
            {
                if (currentNode == value)
                    return; // no change

                // Unhooking the old node means a later rename of it no longer raises
                // CurrentDirectoryFullName here.
                if (currentNode != null)
                {
                    currentNode.PropertyChanged -= CurrentNode_PropertyChanged;
                }


                // Both properties are announced because CurrentDirectoryFullName is read through
                // currentNode.
                OnPropertyChanging(nameof(CurrentNode));
                OnPropertyChanging(nameof(CurrentDirectoryFullName));
                currentNode = value;
                OnPropertyChanged(nameof(CurrentNode));
                OnPropertyChanged(nameof(CurrentDirectoryFullName));

                if (currentNode != null)
                {
                    currentNode.PropertyChanged += CurrentNode_PropertyChanged;
                }

                // Runs after every real change, since the watched set in DirectoryWatchers counts
                // the current node.
                RefreshWatchers();
            }
        }

        public string CurrentDirectoryFullName => CurrentNode?.DirectoryFullName ?? "";

        private void CurrentNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DirectoryNode.DirectoryFullName))
            {
                // CurrentDispatcher is the dispatcher of whichever thread raised the node's event.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(CurrentDirectoryFullName));
                });
            }
        }

        public ObservableCollection<DirectoryNode> DirectoryTree { get; } = [];

        /// <summary>
        /// Starting with a no-op handler means raising the event never fails for lack of
        /// subscribers.
        /// </summary>
        public event Func<Task> RefreshWatchersAsync = () => Task.CompletedTask;

        private void RefreshWatchers()
        {
            // The returned task is neither awaited nor observed; with several handlers, the call
            // returns only the last handler's task.
            RefreshWatchersAsync();
        }

        /// <summary>
        /// Expands the nodes of the <see cref="DirectoryService.DirectoryTree"/> along the path to <paramref name="directoryPath"/>, from the root down.
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns>The nodes along the path, or NULL if the path is empty or the directory does not exist</returns>
        /// <exception cref="DirectoryNotFoundException">A directory on the path has no node in the tree.</exception>
        public async Task<List<DirectoryNode>> ExpandToDirectoryAsync(string directoryPath, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace (directoryPath))
            {
                return null;
            }

            var directory = new DirectoryInfo(directoryPath);

            if (!directory.Exists)
            {
                return null; // Directory does not exist
            }

            // Pushing from the target up to the root makes pops run root first: for C:\Photos\2020
            // the pushes are 2020, Photos, C:\, so C:\ is matched first.
            var fullPathStack = new Stack<DirectoryInfo>();
            for (var dir = directory; dir != null; dir = dir.Parent)
            {
                fullPathStack.Push(dir);
            }

            var collection = DirectoryTree;
            DirectoryNode nodeFound = null;
            List<DirectoryNode> nodesFound = [];
            while (fullPathStack.Count > 0)
            {
                var nextDirectory = fullPathStack.Pop();

                var stopwatch = new Util.Stopwatch($"nextDirectory: {nextDirectory}");

                // The null-conditional skips the null placeholder of a branch that is not yet
                // loaded.
                nodeFound = collection.FirstOrDefault(node => DirectoryLib.NamesEqual(node?.Directory.FullName, nextDirectory?.FullName));
                nodesFound.Add(nodeFound);

                if (nodeFound is null)
                {
                    throw new DirectoryNotFoundException($"Directory '{nextDirectory.FullName}' not found in the current directory tree.");
                }

                // Cancellation is checked once per level, between finding a node and expanding it.
                cancellationToken.ThrowIfCancellationRequested();
                // On the UI thread, setting IsExpanded clears the placeholder and calls
                // LoadChildren, which fills Children before returning, so the next level can be
                // searched at once.
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => nodeFound.IsExpanded = true);
                collection = nodeFound.Children;

                stopwatch.Lap();
            }

            return nodesFound;
        }

        private void PopulateDirectoryTree()
        {
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady))
            {
                var rootNode = CreateDirectoryNode(drive.RootDirectory);
                DirectoryTree.Add(rootNode);
            }
        }

        /// <summary>
        /// Creates a DirectoryNode with event subscriptions
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public DirectoryNode CreateDirectoryNode(DirectoryInfo directory)
        {
            // LoadChildrenAsync finishes synchronously, so children are in place when the
            // IsExpanded setter returns, even though this lambda is async.
            var node = new DirectoryNode(directory, logger)
            {
                // per PhotoSpeedy.UI.TreeViewLib.IExpandableNode<T>.LoadChildren
                LoadChildren = async node => await LoadChildrenAsync(node)
            };

            // Before a node's folder changes, watchers are refreshed while the old path is still
            // in place.
            node.PropertyChanging += (sender, args) =>
            {
                if (args.PropertyName == nameof(DirectoryNode.Directory))
                {
                    RefreshWatchers();
                }
            };

            // Expanding or collapsing changes the set of expanded nodes, and a folder change
            // alters a path in it, so both refresh watchers.
            node.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DirectoryNode.IsExpanded))
                {
                    RefreshWatchers();
                }
                else if(args.PropertyName == nameof(DirectoryNode.Directory) || args.PropertyName == nameof(CurrentNode))
                {
                    RefreshWatchers();
                }
            };

            return node;
        }


        /// <summary>
        /// Asynchronously loads child directories for the specified node.
        /// </summary>
        /// <param name="node"></param>
        public Task LoadChildrenAsync(DirectoryNode node)
        {
            // Any failure, such as access denied, is swallowed; children added before it stay. If
            // none were added, Children stays empty, ChildrenLoaded stays false and the next
            // expansion reads the folder again.
            try
            {
                var stopwatch = new Util.Stopwatch($"Enumerate {node.Directory}");

                // A fresh DirectoryInfo is built from the full name before the folder is
                // enumerated.
                var directory = new DirectoryInfo(node.Directory.FullName);

                foreach (var childDirectory in directory.GetDirectories())
                {
                    // Hidden folders get no node.
                    if ((childDirectory.Attributes & FileAttributes.Hidden) == 0)
                    {
                        var childNode = CreateDirectoryNode(childDirectory);
                        node.Children.Add(childNode);
                    }
                }

                stopwatch.Lap();
            }
            catch
            {
                // Ignore access denied or IO exceptions
            }
            return Task.CompletedTask;
        }

        public DirectoryNode DirectoryCreated(DirectoryInfo directory)
        {
            DirectoryNode node = null;

            // Find parent in the tree and add the new subdirectory
            var parentNode = FindNodeByPath(directory.Parent);
            // A parent outside the expanded part of the tree is not found, and the method returns
            // null.
            if (parentNode != null)
            {
                DispatcherHelper.Invoke(() =>
                {
                    node = CreateDirectoryNode(directory);

                    InsertSorted(parentNode.Children, node);
                });
            }
            return node;
        }

        private static void InsertSorted(ObservableCollection<DirectoryNode> collection, DirectoryNode node)
        {
            int index = 0;
            // Compares full paths ordinally, ignoring case, against the slot at the current index.
            int CompareNodes() => string.Compare(collection[index].Directory.FullName, node.Directory.FullName, StringComparison.OrdinalIgnoreCase);

            // Skips past every entry that sorts before the new path: with C:\A and C:\C present,
            // C:\B stops at index 1.
            while (index < collection.Count && CompareNodes() < 0)
            {
                index++;
            }

            // A folder already present at that slot is not added a second time.
            if (index < collection.Count && collection[index].Directory.EqualByName(node.Directory))
                return;

            collection.Insert(index, node);
        }

        /// <summary>
        /// Dynamically searches for the specified directory in the tree of directory nodes.
        /// Note that this works entirely in memory, and does not check the directory exists.  IsExpanded nodes only; not all of them.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public DirectoryNode FindNodeByPath(DirectoryInfo directory, ObservableCollection<DirectoryNode> directoryTree = null)
        {
            // A collection may be given to search just one subtree.
            directoryTree ??= DirectoryTree;

            // Only what GetExpandedNodes yields is searched, so folders under collapsed nodes are
            // never matched.
            return directoryTree.GetExpandedNodes().FirstOrDefault(node => node?.Directory?.EqualByName(directory) ?? false);
        }
    }
}
