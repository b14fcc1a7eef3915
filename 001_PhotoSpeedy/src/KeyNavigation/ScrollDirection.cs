/*
 * Direction of a scroll: next, previous, or none for no movement.
 */
namespace PhotoSpeedy.KeyNavigation;
public enum ScrollDirection
{
    Next,
    Previous,
    None,
}
