namespace PhotoSpeedy.Util;

/// <summary>
/// The word typed for the tree's type-to-search. After a pause longer than the timeout the next key
/// starts a new word.
/// </summary>
public class KeystrokeAdder
{
    private static readonly TimeSpan timeout = TimeSpan.FromSeconds(1);
    private long lastAdd;

    public bool TimedOut => lastAdd == 0 || System.Diagnostics.Stopwatch.GetElapsedTime(lastAdd) > timeout;

    public string AddedKeys { get; private set; } = "";

    /// <summary>
    /// All keys of the word are the same, as in "ccc".
    /// </summary>
    public bool SameKeysOnly => AddedKeys.Length > 0 && AddedKeys.All(key => key == AddedKeys[0]);

    public string SameKey => AddedKeys.Length > 0 ? AddedKeys[..1] : "";

    public int SameKeysCount => SameKeysOnly ? AddedKeys.Length : 0;

    public void Add(string text)
    {
        AddedKeys = TimedOut ? text : AddedKeys + text;
        lastAdd = System.Diagnostics.Stopwatch.GetTimestamp();
    }
}
