using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using PhotoSpeedy.Img;
using Sofa.Util;
using Sofa.Util.IO;

namespace PhotoSpeedy.FileSystem
{
    public partial class DirectoryNode : ObservableObject, PhotoSpeedy.UI.TreeViewLib.IExpandableNode<DirectoryNode>
    {
        private readonly ILogger<DirectoryService> logger;

        #region Observable Properties
        [ObservableProperty]
        private string editName;

        [ObservableProperty]
        private bool isSelected;

        [ObservableProperty]
        private bool isEditing;
        #endregion

        private bool isExpanded = false;
        private DirectoryInfo directory;

        public DirectoryNode(DirectoryInfo directory, ILogger<DirectoryService> logger)
        {
            this.logger = logger;
            this.editName = directory.Name;

            // A single null child stands for children not yet loaded, so the tree shows an
            // expander before any disk read; ChildrenLoaded tests for it.
            Children = [null];
            // Does nothing until a service sets a loader; expanding a node without one just clears
            // the placeholder.
            LoadChildren = static _ => { };
            ImageIterator = new ImageIterator(directory);
            this.directory = directory;
        }

        /// <summary>
        /// Gets the name of the directory.
        /// </summary>
        public string Name => Directory.Name;

        /// <summary>
        /// Gets the full path of the directory.
        /// </summary>
        public string DirectoryFullName => Directory.FullName;

        /// <summary>
        /// Gets the collection of child directories.
        /// </summary>
        public ObservableCollection<DirectoryNode> Children { get; }

        /// <summary>
        /// Gets or sets the action to load child directories.
        /// </summary>
        public Action<DirectoryNode> LoadChildren { get; set; }

        /// <summary>
        /// Gets a value indicating whether the children of this node have been loaded.
        /// </summary>
        public bool ChildrenLoaded => Children.FirstOrDefault() != null;

        /// <summary>
        /// Gets or sets a value indicating whether the node is expanded.
        /// Loads children if expanded for the first time.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return; // no change

                // Loading happens only on the first expand. A folder with no visible subfolders
                // stays loaded but empty, so it is never read again.
                if (value && !ChildrenLoaded)
                {
                    // The null placeholder must go first, or it would stay beside the real
                    // children and ChildrenLoaded would stay false.
                    Children.Clear(); // Remove the dummy node
                    LoadChildren(this);
                }

                // The IsExpanded change is raised after the children are added, so listeners that
                // walk expanded nodes already see them.
                SetProperty(ref isExpanded, value);
            }
        }

        /// <summary>
        /// Gets the image iterator for this directory.
        /// </summary>
        public ImageIterator ImageIterator { get; private set; }

        public DirectoryInfo Directory
        {
            get => directory;
            set
            {
                // Setting the same path again is a no-op, so no rename and no change notifications
                // happen.
                if (directory.EqualByName(value))
                    return;

                OnPropertyChanging(nameof(Directory));
                OnPropertyChanging(nameof(Name));
                OnPropertyChanging(nameof(DirectoryFullName));


                // Exists is cached by DirectoryInfo; refreshing is needed because an outside
                // rename may already have moved the folder.
                Directory.Refresh();
                // The folder moves on disk only when the old one still exists and the target
                // doesn't. When a watcher reports a rename already done, only the node updates.
                if (Directory.Exists && !value.Exists)
                {
                    Directory.MoveTo(value.FullName);
                }

                // The current image is taken from the old iterator before it is replaced, so the
                // same file name can be selected again under the new path.
                var currentFile = ImageIterator.Current;

                ImageIterator = new ImageIterator(value);

                if (currentFile != null)
                {
                    var newFile = new PhotoSpeedy.Img.ImageFile(value.File(currentFile.File.Name));

                    ImageIterator.Move(newFile);
                }

                EditName = value.Name;

                directory = value;

                // Loaded subfolders moved along with this folder; their nodes follow to the new path.
                foreach (var child in Children.Where(child => child != null))
                {
                    child.Directory = value.SubDirectory(child.Name);
                }

                OnPropertyChanged(nameof(Directory));
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(DirectoryFullName));
            }
        }

        /// <summary>
        /// Renames only within the same parent; a root directory has no Parent and would throw
        /// here.
        /// </summary>
        public void ChangeDirectoryName(string newDirectoryName)
        {
            if (Directory.Name == newDirectoryName)
                return; // no change

            var newDirectory = Directory.Parent!.SubDirectory(newDirectoryName);
            // Another folder already has the name, so nothing can move and the node keeps its folder.
            if (newDirectory.Exists)
                return;

            Directory = newDirectory; // this moves the directory on disk and raises the property change notifications
        }

        public override string ToString() => Directory.FullName;

        #region Editing Methods
        public void CommitEdit()
        {
            ChangeDirectoryName(EditName);
            IsEditing = false;
        }

        public void CancelEdit()
        {
            EditName = Name;
            IsEditing = false;
        }
        #endregion

        #region Events

        partial void OnEditNameChanged(string oldValue, string newValue)
        {
            logger.LogDebug($"OnEditNameChanged: {oldValue} -> {newValue}");
        }

        #endregion
    }

}
