/*
 * Turns a Magick image into a frozen WPF BitmapImage on a thread-pool task by encoding it to BMP
 * in memory and decoding that stream, so the result can be used from other threads.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ImageMagick;

namespace PhotoSpeedy.Img;

public static class BitmapLoader
{
    public static async Task<BitmapImage> LoadBitmapAsync(IMagickImage image, CancellationToken cancellationToken)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            using MemoryStream stream = new();
            image.Format = MagickFormat.Bmp;
            image.Write(stream);
            cancellationToken.ThrowIfCancellationRequested();
            stream.Position = 0;

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad makes EndInit read the whole stream right away, which is needed because the
            // stream is disposed when the lambda returns.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }, cancellationToken);
    }
}
