// Stand-in for FreeImageNET (the .NET wrapper of the FreeImage library), which no package
// registry serves here. It holds only what Iris.ImageProcess.FreeImageHelper calls, and decodes
// pictures through System.Drawing's own decoder.
using System.Drawing;

namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1
    }

    public enum FREE_IMAGE_LOAD_FLAGS
    {
        JPEG_FAST = 1
    }

    public static class FreeImage
    {
        /// <summary>
        /// The file is decoded into a copy, so it is not held open once this returns.
        /// </summary>
        public static Bitmap LoadBitmap(string filename, FREE_IMAGE_LOAD_FLAGS flags, ref FREE_IMAGE_FORMAT format)
        {
            using (Bitmap original = new Bitmap(filename))
            {
                return new Bitmap(original);
            }
        }
    }
}
