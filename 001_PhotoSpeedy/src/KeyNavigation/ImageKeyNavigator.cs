/*
 * Turns the unmodified Right, Left, Home and End keys into forward, backward, first and last image
 * moves on an ImageNavigator.
 */
using System.Windows.Input;
using PhotoSpeedy.Img;
using PhotoSpeedy.Util;

namespace PhotoSpeedy.KeyNavigation;

public class ImageKeyNavigator
{
    private readonly ImageNavigator imageNavigator;

    public ImageKeyNavigator(ImageNavigator navigator)
    {
        imageNavigator = navigator;
    }

    public async Task HandleKeyDownAsync(KeyEventArgs e)
    {
        // Navigate images
        if (e.NoModifiers())
        {
            switch (e.Key)
            {
                case Key.Right:
                    e.Handled = true;
                    await imageNavigator.ForwardAsync();
                    break;
                case Key.Left:
                    e.Handled = true;
                    await imageNavigator.BackwardAsync();
                    break;
                case Key.Home:
                    e.Handled = true;
                    await imageNavigator.FirstAsync();
                    break;
                case Key.End:
                    e.Handled = true;
                    await imageNavigator.LastAsync();
                    break;
            }
        }
    }
}
