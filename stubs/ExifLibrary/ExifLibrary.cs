// Stand-in for the namespace of the ExifLibNet package (ExifLibrary), which is not served.
// ImageOrientation.cs imports the namespace and calls nothing of it, so it holds nothing; the EXIF
// orientation is read and written with TagLibSharp (Img/ImageMetadataStore.cs).
namespace ExifLibrary
{
}
