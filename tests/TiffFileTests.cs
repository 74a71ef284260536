/*
 * Saves gray frames as TIFF, reads them back with TiffFile, and compares the bit depth it reports
 * and every pixel value; it also checks that a 24-bit color TIFF is not taken as grayscale. 8-bit
 * frames go through saveGrayscale from a 32 bpp bitmap. 12-bit frames are written directly with
 * LibTiff as 16-bit samples, with the depth in the image description.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BitMiracle.LibTiff.Classic;
using Xunit;

namespace IXVAVIO.Tests
{
    public class TiffFileTests
    {
        // A recorded gray frame (8 bits in 32 bpp) saved as TIFF and opened again; a 12-bit frame (saved from a 64 bpp
        // bitmap, which Mono's System.Drawing does not have) is written as the recorder writes it and opened again
        [Theory]
        [InlineData(8)]
        [InlineData(12)]
        public unsafe void aGrayFrameSavedAsTiffLoadsBackWithTheSameValues(int bits)
        {
            // The values cover the low end, the middle and the top of the range: for 12 bits 0, 1,
            // 2, 2048, 4094, 4095; for 8 bits 0, 1, 2, 128, 254, 255.
            ushort[] values = { 0, 1, 2, (ushort)(1 << (bits - 1)), (ushort)((1 << bits) - 2), (ushort)((1 << bits) - 1) };
            string file = Path.Combine(Path.GetTempPath(), "TiffFileTests" + bits + ".tif");
            TiffFile tiff = new TiffFile();
            if (bits > 8)
            {
                using (Tiff tif = Tiff.Open(file, "w"))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, 3);
                    tif.SetField(TiffTag.IMAGELENGTH, 2);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 16);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    // The samples are 16 bits wide, so the 12 reaches the reader only through this
                    // description text, and isGrayscale is expected to report it.
                    tif.SetField(TiffTag.IMAGEDESCRIPTION, "BitsPerPixel=" + bits);
                    for (int y = 0; y < 2; y++)
                    {
                        byte[] line = new byte[6];
                        // Each row is 3 samples of 2 bytes and BlockCopy offsets are in bytes, so
                        // row y starts at byte 6 * y of the ushort array.
                        Buffer.BlockCopy(values, y * 6, line, 0, 6);
                        tif.WriteScanline(line, y);
                    }
                }
            }
            else
            {
                byte[] values8 = new byte[6];
                for (int i = 0; i < 6; i++) values8[i] = (byte)values[i];
                Bitmap bmp = new Bitmap(3, 2, PixelFormat.Format32bppRgb);
                // The 6 gray bytes fill the 3 x 2 bitmap, which saveGrayscale then writes at 8
                // bits.
                fixed (byte* p8 = values8) PixelFormatConverter.uint8ToRgb32(p8, bmp);
                tiff.saveGrayscale(bmp, file, bits, null);
            }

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
                // The image data is freed and the file removed even when loading or an assertion
                // fails.
                img.free();
                File.Delete(file);
            }
        }

        [Fact]
        public void aColorTiffIsNotGrayscale()
        {
            string file = Path.Combine(Path.GetTempPath(), "TiffFileTestsColor.tif");
            // A blank 24 bpp bitmap saved as TIFF; only its format matters, not its pixels.
            new Bitmap(2, 2, PixelFormat.Format24bppRgb).Save(file, ImageFormat.Tiff);
            int bits = 0;
            Assert.False(new TiffFile().isGrayscale(file, ref bits));
            File.Delete(file);
        }
    }
}
