/*
 * Four image orientations, numbered in clockwise quarter turns from normal.
 */
using ExifLibrary;

namespace PhotoSpeedy.Img;
public enum ImageOrientation
{
    Normal = 0, 
    RotatedCW90 = 1, 
    Rotated180 = 2,  
    RotatedCW270 = 3,  
}
