/*
 * Checks that a SoftwareLUT built from a settings string maps each 8-bit channel of a 32 bpp
 * bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace IXVAVIO.Tests
{
    public class SoftwareLUTTests
    {
        // Bars 0..255 mapped to 255..0: a downward range, which the look-up table must keep downward
        [Fact]
        public void aSoftwareLutMapsThe8BitLevelsOfA32BitBitmap()
        {
            // With input 0..255 mapped to 255..0, each level v becomes 255 - v: (10, 20, 30) gives
            // (245, 235, 225) and (200, 100, 0) gives (55, 155, 255).
            SoftwareLUT lut = new SoftwareLUT(LUTSettings.parseFromString("8,0,255,255,0,100", "test"));
            Bitmap bmp = new Bitmap(2, 1, PixelFormat.Format32bppRgb);
            bmp.SetPixel(0, 0, Color.FromArgb(10, 20, 30));
            bmp.SetPixel(1, 0, Color.FromArgb(200, 100, 0));

            Bitmap mapped = lut.map(bmp, new ImageInfo());

            Assert.Equal(Color.FromArgb(245, 235, 225).ToArgb(), mapped.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(55, 155, 255).ToArgb(), mapped.GetPixel(1, 0).ToArgb());
        }
    }
}
