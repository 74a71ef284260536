using System.Drawing;

namespace IXVAVIO
{
    /// <summary>
    /// Pixel-coordinate helpers over the BitmapDesc used for text blitting.
    /// </summary>
    public static class BmpHelpers
    {
        // The largest pixel coordinates (width - 1, height - 1): the callers test points with <= and blit sizes with +1
        public static unsafe Size getBmpMaxCoords(BitmapDesc* bmp)
        {
            return new Size(bmp->_width - 1, bmp->_height - 1);
        }
    }
}
