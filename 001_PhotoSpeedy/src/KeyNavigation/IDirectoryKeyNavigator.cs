using System.Threading.Tasks;
using System.Windows.Input;

namespace PhotoSpeedy.KeyNavigation;


/// <summary>
/// In Edit mode keys go to a text box, so tree navigation must not take them.
/// </summary>
public enum DirectoryKeyNavigatorMode
{
    Normal,         // arrowkeys etc work as usual
    Edit            // arrowkeys etc affect an edit control
}

public enum DirectoryKeyControlType
{
    TreeView,
    TextBox,
}

/*
 * Handles keyboard input on the directory tree display and 
 * turns it into directory/file navigation.
 * 
 * This is the public interface.
 * This can be trivially mocked for unit tests.
 */

public interface IDirectoryKeyNavigator
{
    /// <summary>
    /// The preview handler runs before the control's own handling and can mark a key handled to
    /// stop default tree behaviour.
    /// </summary>
    Task HandlePreviewKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken);
    Task HandleKeyDownAsync(DirectoryKeyControlType controlType, KeyEventArgs e, CancellationToken cancellationToken);
    Task HandlePreviewTextInputAsync(TextCompositionEventArgs e, CancellationToken cancellationToken);
}
