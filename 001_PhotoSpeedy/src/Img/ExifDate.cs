/*
 * Holds a raw EXIF date string and parses it on each read, falling back to the raw text when it
 * does not match the colon-separated EXIF layout.
 */
using System;
using System.Globalization;

namespace PhotoSpeedy.Img;

public class ExifDate
{
    public ExifDate(string originalValue)
    {
        OriginalValue = originalValue;
    }

    public string OriginalValue { get; }
    public DateTime? Date
    {
        get
        {
            if (DateTime.TryParseExact(OriginalValue, "yyyy:MM:dd HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            return null;
        }
    }

    public string? ToLocalizedString()
    {
        // An unparseable value yields OriginalValue unchanged.
        return Date?.ToString("ddd, d. MMMM yyyy, HH:mm:ss", CultureInfo.CurrentCulture) ?? OriginalValue;
    }

    public override string ToString()
    {
        return ToLocalizedString()!;
    }
}
