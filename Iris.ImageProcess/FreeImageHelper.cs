/*
 * Loads an image file through FreeImage as a GDI+ bitmap and turns it into a frozen WPF image
 * source. ReadImage lets FreeImage detect the format and decode the file, then ToWpfBitmap
 * re-encodes the bitmap as BMP in memory and decodes that stream into a BitmapImage.
 */
using FreeImageAPI;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace Iris.ImageProcess
{
    class FreeImageHelper
    {
        public static System.Windows.Media.ImageSource ReadImage(FileInfo file)
        {
            FREE_IMAGE_FORMAT format = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            // Passing FIF_UNKNOWN by reference lets FreeImage detect the format itself.
            using (Bitmap bitmap = FreeImage.LoadBitmap(file.FullName, FREE_IMAGE_LOAD_FLAGS.JPEG_FAST, ref format))
            {
                return ToWpfBitmap(bitmap);
            }
        }
        /// <summary>
        /// Convert to a bitmap 
        /// </summary>
        /// <returns>BitmapImage</returns>
        private static BitmapImage ToWpfBitmap(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

                stream.Position = 0;
                BitmapImage result = new BitmapImage();

                result.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block disposes the stream.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();

                return result;
            }
        }
    }
}
