using System.Windows;

namespace PhotoSpeedy.UI;

/// <summary>
/// The keyboard shortcuts; HelpCommand opens it modal.
/// </summary>
public partial class HelpWindow : Window
{
    public HelpWindow(MainViewModel mainViewModel)
    {
        InitializeComponent();
        DataContext = mainViewModel;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();
}
