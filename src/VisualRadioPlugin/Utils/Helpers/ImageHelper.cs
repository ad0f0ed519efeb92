/*
 * Converts a GDI+ bitmap into a frozen WPF BitmapImage by encoding it as PNG into memory and then
 * decoding it back.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace VisualRadioPlugin.Utils.Helpers
{
    public static class ImageHelper
    {
        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            using (var memory_stream = new MemoryStream())
            {
                bitmap.Save(memory_stream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream at its end, so the position is reset to let the decoder
                // read from the start.
                memory_stream.Position = 0;
                var bitmap_image = new BitmapImage();
                bitmap_image.BeginInit();
                bitmap_image.StreamSource = memory_stream;
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the memory stream.
                bitmap_image.CacheOption = BitmapCacheOption.OnLoad;
                bitmap_image.EndInit();
                bitmap_image.Freeze();

                return bitmap_image;
            }
        }
    }
}
