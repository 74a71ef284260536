using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace IXVAVIO.Tests
{
    public class RamImageBufTests
    {
        // Gray values of a 32 bpp (8 bits) frame, row by row
        internal static unsafe int[] readGray(Bitmap bmp)
        {
            int[] values = new int[bmp.Width * bmp.Height];
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            for (int y = 0; y < bmp.Height; y++)
            {
                byte* pRow = (byte*)data.Scan0 + y * data.Stride;
                for (int x = 0; x < bmp.Width; x++)
                    values[y * bmp.Width + x] = pRow[x * 4];
            }
            bmp.UnlockBits(data);
            return values;
        }

        // Frames of 3 x 2 pixels one second apart, at most 2 seconds of them. Frames of more than 8 bits load as
        // 64 bpp bitmaps, which Mono's System.Drawing (libgdiplus) does not have: only 8-bit frames are checked here
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public unsafe void storedGrayFramesLoadBackWithTheirPixelsAndTimestamps(bool bRing)
        {
            GridDrawItemsCache.createDefaultStyles();
            DateTime t0 = new DateTime(2024, 1, 2, 3, 4, 5);
            using (RamImageBuf buf = new RamImageBuf())
            {
                Assert.True(buf.reConfigure(bRing ? RamImageBuf.BufferingMode.RingBuffer : RamImageBuf.BufferingMode.SingleBuffer));
                buf.BufferingTimeLimit = 2u;
                int[] accepted = new int[4];
                for (int k = 0; k < 4; k++)
                {
                    byte[] gray8 = new byte[6];
                    for (int i = 0; i < 6; i++)
                    {
                        gray8[i] = (byte)(40 * k + i);
                    }
                    fixed (byte* p8 = gray8)
                    {
                        accepted[k] = buf.storeGray8(t0.AddSeconds(k), p8, 3, 2);
                    }
                }

                // the fourth frame is past the time limit: a single buffer refuses it, a ring drops the oldest frame for it
                Assert.Equal(new int[] { 1, 1, 1, bRing ? 1 : 0 }, accepted);
                Assert.Equal(3, buf.getNumOfFrames());
                int first = bRing ? 1 : 0;
                ImageInfo info = new ImageInfo();
                for (int it = 0; it < 3; it++)
                {
                    int k = first + it;
                    Bitmap bmp = buf.getFrame(it, null, info);
                    Assert.Equal(t0.AddSeconds(k), info.TimeStamp);
                    Assert.Equal(8, info.BitsPerChannel);
                    Assert.True(info.bGrayscale);
                    Assert.Equal(new int[] { 40 * k, 40 * k + 1, 40 * k + 2, 40 * k + 3, 40 * k + 4, 40 * k + 5 }, readGray(bmp));
                }
            }
        }

        // Without a time limit the fullness is the share of the memory limit in use; a full buffer refuses frames
        [Fact]
        public unsafe void fullnessOfABufferLimitedByMemoryFollowsItsMemoryUse()
        {
            using (RamImageBuf buf = new RamImageBuf())
            {
                byte[] gray8 = new byte[6];
                fixed (byte* p8 = gray8)
                {
                    Assert.Equal(1, buf.storeGray8(DateTime.Now, p8, 3, 2));
                    buf.MemLimit = 2 * buf.MemUsage;
                    Assert.Equal(50.0, buf.BufferFullness, 3);
                    Assert.Equal(1, buf.storeGray8(DateTime.Now, p8, 3, 2));
                    Assert.Equal(100.0, buf.BufferFullness);
                    Assert.Equal(0, buf.storeGray8(DateTime.Now, p8, 3, 2));
                }
            }
        }

        // The export asks for guide lines and HUD texts: they are drawn into the stored gray frames
        [Fact]
        public unsafe void gridLinesAndTextsAreBurntIntoTheFramesForExport()
        {
            GridDrawItemsCache.createDefaultStyles();
            DisplayList items = new DisplayList(new Size(32, 16));      // the largest pixel coordinates of a 33 x 17 frame
            items.addLine(new Line2D(new PointF(0, 8), new PointF(32, 8)));
            items.addText("88", new TextRenderBox(new PointF(0, 0), new SizeF(16, 8)));
            GridDrawItemsCache cache = new GridDrawItemsCache();
            cache.update(items);

            using (RamImageBuf buf = new RamImageBuf())
            {
                buf.connectToGridItemsCache(cache);
                byte[] black = new byte[33 * 17];
                fixed (byte* p = black)
                {
                    Assert.Equal(1, buf.storeGray8(DateTime.Now, p, 33, 17));
                }
                buf.setRenderGridAndGuideLines(true);
                int[] gray = readGray(buf.getFrame(0, null, new ImageInfo()));

                for (int x = 20; x < 33; x++)                  // right of the text
                    Assert.Equal(255, gray[8 * 33 + x]);
                Assert.Equal(0, gray[12 * 33 + 30]);
                int textPixels = 0;
                for (int y = 0; y < 8; y++)
                    for (int x = 0; x < 20; x++)
                        if (gray[y * 33 + x] > 0) textPixels++;
                Assert.True(textPixels > 10, "text pixels: " + textPixels);
            }
        }

        // A bitmap of 8 bits per pixel (gray palette) is kept as a 32 bpp frame with the same gray values
        [Fact]
        public unsafe void anIndexedBitmapIsStoredWithItsOwnPixels()
        {
            using (RamImageBuf buf = new RamImageBuf())
            using (Bitmap bmp = new Bitmap(3, 2, PixelFormat.Format8bppIndexed))
            {
                ColorPalette palette = bmp.Palette;
                for (int i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bmp.Palette = palette;
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, 3, 2), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                for (int i = 0; i < 6; i++)
                    ((byte*)data.Scan0)[(i / 3) * data.Stride + i % 3] = (byte)(10 + 20 * i);
                bmp.UnlockBits(data);

                Assert.Equal(1, buf.storeBmp(DateTime.Now, bmp, 8));
                Assert.Equal(new int[] { 10, 30, 50, 70, 90, 110 }, readGray(buf.getOriginalUnadjustedFrame(0, null, new ImageInfo())));
            }
        }
    }
}
