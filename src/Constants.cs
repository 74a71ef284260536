using System.Drawing.Imaging;

namespace IXVAVIO
{
    public class Constants
    {
        // pixel format of the zoom buffers
        public const PixelFormat PixelFormatArgb = PixelFormat.Format32bppArgb;
    }
}
