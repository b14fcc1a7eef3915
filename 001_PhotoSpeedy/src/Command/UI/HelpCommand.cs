/*
 * Help button command. It is always executable, and Execute opens HelpWindow as a modal dialog
 * owned by the main window. It blocks until that window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PhotoSpeedy.UI;

namespace PhotoSpeedy.Command.UI;
public class HelpCommand : System.Windows.Input.ICommand
{
	private MainViewModel mainViewModel;

	public HelpCommand(MainViewModel mainViewModel)
	{
		this.mainViewModel = mainViewModel;
	}
    public static string Tooltip => PhotoSpeedy.Properties.Resources.HelpButtonTooltip;

	public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter)
	{
		return true;
    }

	public void Execute(object? parameter)
	{
		var helpWindow = new HelpWindow(mainViewModel)
		{
			Owner = Application.Current.MainWindow
		};
        helpWindow.ShowDialog();
	}
}
