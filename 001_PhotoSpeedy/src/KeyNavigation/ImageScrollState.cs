/*
 * Tracks the scroll direction as an observable property and raises a change notification for the
 * derived IsScrolling flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PhotoSpeedy.KeyNavigation;

public partial class ImageScrollState : ObservableObject
{
    [ObservableProperty]
    public ScrollDirection currentDirection = ScrollDirection.None;

    public void Reset()
    {
        CurrentDirection = ScrollDirection.None;
    }

    public bool IsScrolling => CurrentDirection != ScrollDirection.None;

    partial void OnCurrentDirectionChanged(ScrollDirection oldValue, ScrollDirection newValue)
    {
        if (oldValue == newValue)
        {
            return;
        }

        // IsScrolling is computed, so bindings to it would not update without this call.
        OnPropertyChanged(nameof(IsScrolling));
    }
}
