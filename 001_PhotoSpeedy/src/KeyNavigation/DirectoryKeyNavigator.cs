/*
 * Routes each key and text event from the directory tree to one of two navigators. The navigator
 * is chosen anew for every event, based on whether the selected node is in edit mode. Both
 * navigators are built once and share the same tree view.
 */
using PhotoSpeedy.Command;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Img;
using PhotoSpeedy.UI;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoSpeedy.KeyNavigation
{
    public class DirectoryKeyNavigator : DirectoryKeyNavigatorBase, IDirectoryKeyNavigator
    {
        /// <summary>
        /// Keyed by mode, with one navigator for each of the two modes, filled in the constructor.
        /// </summary>
        private readonly SortedList<DirectoryKeyNavigatorMode, IDirectoryKeyNavigator> navigators;

        public DirectoryKeyNavigator(TreeView treeView, AppCoordinator appCoordinator, CommandOp commandOp, ImageMetadataStore imageMetadataStore, DirectoryService directoryService, DialogService dialogService, MainViewModel mainViewModel, ExportViewModel exportViewModel) :
            base(treeView) 
        {
            this.navigators = new()
            {
                { DirectoryKeyNavigatorMode.Normal, new DirectoryKeyNormalNavigator(treeView, appCoordinator, commandOp, imageMetadataStore, directoryService, dialogService, mainViewModel, exportViewModel) },
                { DirectoryKeyNavigatorMode.Edit ,new DirectoryKeyEditNavigator(treeView) }
            };
        }

        public DirectoryKeyNavigatorMode NavigatorMode
        {
            // A null selection, or a node that is not editing, yields Normal, so the lookup always
            // finds a key.
            get => this.SelectedNode?.IsEditing == true ? DirectoryKeyNavigatorMode.Edit : DirectoryKeyNavigatorMode.Normal;
        }

        /// <summary>
        /// The mode is read at call time, so an edit that starts takes effect on the next event:
        /// once IsEditing is true, Enter goes to the edit navigator.
        /// </summary>
        public async Task HandlePreviewKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken)
        {
            await this.navigators[this.NavigatorMode].HandlePreviewKeyDownAsync(controlType, e, cancellationToken);
        }

        public async Task HandleKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken)
        {
            await this.navigators[this.NavigatorMode].HandleKeyDownAsync(controlType, e, cancellationToken);
        }

        public async Task HandlePreviewTextInputAsync(TextCompositionEventArgs e, CancellationToken cancellationToken)
        {
            await this.navigators[this.NavigatorMode].HandlePreviewTextInputAsync(e, cancellationToken);
        }
    }
}
