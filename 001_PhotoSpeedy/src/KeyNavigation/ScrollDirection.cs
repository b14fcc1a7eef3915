namespace PhotoSpeedy.KeyNavigation;
public enum ScrollDirection
{
    /// <summary>
    /// None means no movement, for keys that should not scroll.
    /// </summary>
    Next,
    Previous,
    None,
}
