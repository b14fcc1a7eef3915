using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PhotoSpeedy.Command;
using PhotoSpeedy.Command.UI;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.Img;

namespace PhotoSpeedy.UI;

/// <summary>
/// The main window's view model: the folder tree, the picture and the commands of its buttons.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// F11 toggles it, Escape leaves it; the window then shows the picture alone on the whole screen.
    /// </summary>
    [ObservableProperty]
    private bool fullScreenMode;

    public MainViewModel(DirectoryService directoryService, ImageProvider imageProvider, CommandOp commandOp,
        AppCoordinator appCoordinator, ImageMetadataStore imageMetadataStore)
    {
        DirectoryService = directoryService;
        ImageProvider = imageProvider;
        DeleteCommand = new DeleteCommand(commandOp, this, appCoordinator);
        RotateCommand = new RotateCommand(commandOp, this, appCoordinator, imageMetadataStore);
        UndoCommand = new UndoCommand(commandOp);
        HelpCommand = new HelpCommand(this);
    }

    public DirectoryService DirectoryService { get; }

    public ImageProvider ImageProvider { get; }

    public IAsyncRelayCommand DeleteCommand { get; }

    public IAsyncRelayCommand RotateCommand { get; }

    public UndoCommand UndoCommand { get; }

    public HelpCommand HelpCommand { get; }
}
