/*
 * Binds the export dialog to its view model. It lets the user pick the export path with a folder
 * dialog, opens the export folder in the shell, and closes itself.
 */
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using Sofa.Util.IO;

namespace PhotoSpeedy.UI;

/// <summary>
/// The export dialog; DialogService shows it modal.
/// </summary>
public partial class ExportWindow : Window
{
    private readonly ExportViewModel viewModel;

    public ExportWindow(ExportViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        DataContext = viewModel;
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog
        {
            Title = Properties.Resources.ExportPathDialogTitle,
            InitialDirectory = viewModel.ExportPath,
        };
        // ShowDialog returns bool?, and only true means a folder was chosen. Assigning ExportPath
        // stores it in the settings.
        if (dialog.ShowDialog(this) == true)
        {
            viewModel.ExportPath = dialog.FolderName;
        }
    }

    private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
    {
        // The folder is created first, so it can be opened even before anything was exported.
        var directory = viewModel.ExportDirectory.CreateIfNotExists();
        // UseShellExecute hands the folder path to the shell, which opens it with the system's
        // handler for folders.
        Process.Start(new ProcessStartInfo(directory.FullName) { UseShellExecute = true });
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();
}
