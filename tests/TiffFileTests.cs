using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace IXVAVIO.Tests
{
    public class TiffFileTests
    {
        // A recorded gray frame (8 bits in 32 bpp, 12 bits in 64 bpp) saved as TIFF and opened again
        [SkippableTheory]
        [InlineData(8)]
        [InlineData(12)]
        public unsafe void aGrayFrameSavedAsTiffLoadsBackWithTheSameValues(int bits)
        {
            RamImageBufTests.skipIfNoHighBitBitmaps(bits);
            ushort[] values = { 0, 1, 2, (ushort)(1 << (bits - 1)), (ushort)((1 << bits) - 2), (ushort)((1 << bits) - 1) };
            Bitmap bmp;
            fixed (ushort* p16 = values)
            {
                if (bits > 8)
                {
                    bmp = new Bitmap(3, 2, PixelFormat.Format64bppArgb);
                    PixelFormatConverter.uint16ToRgb64(p16, bmp);
                }
                else
                {
                    byte[] values8 = new byte[6];
                    for (int i = 0; i < 6; i++) values8[i] = (byte)values[i];
                    bmp = new Bitmap(3, 2, PixelFormat.Format32bppRgb);
                    fixed (byte* p8 = values8) PixelFormatConverter.uint8ToRgb32(p8, bmp);
                }
            }
            string file = Path.Combine(Path.GetTempPath(), "TiffFileTests" + bits + ".tif");
            TiffFile tiff = new TiffFile();
            tiff.saveGrayscale(bmp, file, bits, null);

            int bitsRead = 0;
            Assert.True(tiff.isGrayscale(file, ref bitsRead));
            Assert.Equal(bits, bitsRead);
            RawImage img = new RawImage();
            try
            {
                Assert.True(tiff.loadGrayscale(&img, file));
                Assert.Equal(bits, img.getBitsPerChannel());
                for (int i = 0; i < 6; i++)
                    Assert.Equal(values[i], (bits > 8) ? img.getDataUint16()[i] : img.getData()[i]);
            }
            finally
            {
                img.free();
                File.Delete(file);
            }
        }

        [Fact]
        public void aColorTiffIsNotGrayscale()
        {
            string file = Path.Combine(Path.GetTempPath(), "TiffFileTestsColor.tif");
            new Bitmap(2, 2, PixelFormat.Format24bppRgb).Save(file, ImageFormat.Tiff);
            int bits = 0;
            Assert.False(new TiffFile().isGrayscale(file, ref bits));
            File.Delete(file);
        }
    }
}
