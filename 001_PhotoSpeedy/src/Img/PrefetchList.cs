/*
 * Holds an array and a start position and yields every element once, alternating to the right and
 * to the left of the start and wrapping with Math2.Mod. Callers use it to process items nearest
 * the current one first.
 */
using PhotoSpeedy.Util;

namespace PhotoSpeedy.Img;

public class PrefetchList<T>
{
    private readonly T[] items;
    private readonly int startIndex;

    public int Length { get; }

    public PrefetchList(T[] items, int startIndex)
    {
        this.items = items;
        this.startIndex = startIndex;
        Length = items.Length;
    }

    public PrefetchList(T[] items, T startItem)
    {
        this.items = items;
        startIndex = Array.FindIndex(items, item => EqualityComparer<T>.Default.Equals(item, startItem));
        Length = items.Length;
    }

    public IEnumerable<T> SlalomEnumerate()
    {
        if (items == null || items.Length == 0)
        {
            yield break;
        }

        yield return items[startIndex];

        var rightIndex = startIndex + 1;
        var leftIndex = startIndex - 1;
        // Each pass yields the right item, counts it and then the left one. Example: five items
        // with start 2 yield indices 2, 3, 1, 4, 0.
        for (int i = 0; i < items.Length - 1; i++)
        {
            yield return items[Math2.Mod(rightIndex++, items.Length)];
            if (++i >= items.Length - 1)
            {
                break;
            }

            yield return items[Math2.Mod(leftIndex--, items.Length)];
        }
    }
}
