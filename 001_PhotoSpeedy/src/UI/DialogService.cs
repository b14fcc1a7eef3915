using System.Windows;

namespace PhotoSpeedy.UI;

public class DialogService
{
    /// <summary>
    /// Shows the export dialog modal, owned by the main window.
    /// </summary>
    public void ShowExportDialog(ExportViewModel exportViewModel)
    {
        new ExportWindow(exportViewModel) { Owner = Application.Current.MainWindow }.ShowDialog();
    }
}
