/*
 * Rotates an ImageOrientation one step right or left by adding plus or minus one to its integer
 * value and wrapping with Math2.Mod over the count of enum members.
 */
using PhotoSpeedy.Util;

namespace PhotoSpeedy.Img;

public static class ImageOrientationExtensions
{
    private static readonly int noOfOrientations = Enum.GetValues<ImageOrientation>().Length;

    public static ImageOrientation RotateRight(this ImageOrientation orientation)
    {
        return GetNext(orientation, 1);
    }

    public static ImageOrientation RotateLeft(this ImageOrientation orientation)
    {
        return GetNext(orientation, -1);
    }

    private static ImageOrientation GetNext(ImageOrientation orientation, int step)
    {
        int newValue = Math2.Mod((int)orientation + step, noOfOrientations);
        // The cast back requires the enum values to run consecutively from zero.
        return (ImageOrientation)newValue;
    }
}
