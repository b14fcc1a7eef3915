/*
 * Handles keys while the selected directory node is being edited. On the preview pass, Escape
 * cancels the edit and Enter commits it, and both mark the event handled. Key-down and text input
 * do nothing here.
 */
using PhotoSpeedy.FileSystem;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoSpeedy.KeyNavigation
{
    public class DirectoryKeyEditNavigator(TreeView treeView) : DirectoryKeyNavigatorBase(treeView), IDirectoryKeyNavigator
    {
        public Task HandlePreviewKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // SelectedNode is not null-checked here, because DirectoryKeyNavigator sends
                // events to this class only when the selected node is editing.
                SelectedNode.CancelEdit();  
            }
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;
                SelectedNode.CommitEdit();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Completed tasks leave these events untouched while editing.
        /// </summary>
        public Task HandleKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task HandlePreviewTextInputAsync(TextCompositionEventArgs e, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
