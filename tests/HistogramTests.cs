/*
 * Checks Histogram.fromBitmap on a 4 by 2 image with 8 bits per channel, which gives 256 bins of
 * gray-level counts. It then checks the resampling into a smaller bar array, over the full range
 * or over a limited gray range.
 */
using System.Drawing;
using Xunit;

namespace IXVAVIO.Tests
{
    public class HistogramTests
    {
        [Fact]
        public void theHistogramCountsTheGrayLevelsOfAnImage()
        {
            Bitmap bmp = new Bitmap(4, 2);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.FromArgb(200, 0, 0));         // gray 60
            bmp.SetPixel(0, 0, Color.FromArgb(0, 100, 0));  // gray 59
            bmp.SetPixel(1, 0, Color.FromArgb(0, 0, 10));   // gray 1

            Histogram histogram = Histogram.fromBitmap(bmp, 8);
            int[] bins = histogram.getHistogramData();
            Assert.Equal(256, histogram.getNumberOfBins());
            Assert.Equal(new int[] { 0, 1 }, new int[] { bins[0], bins[1] });
            // Six of the eight pixels keep the cleared colour, so bin 60 counts 6.
            Assert.Equal(new int[] { 1, 6, 0 }, new int[] { bins[59], bins[60], bins[61] });

            // 128 bars of two levels each; the bar heights go up to the highest bar
            int[] bars = new int[128];
            ValueRange barHeights = new ValueRange();
            histogram.reSampleHistogram(bars, barHeights);
            // Bar i sums levels 2i and 2i + 1: bar 0 holds level 1, bar 29 holds level 59, and bar
            // 30 holds level 60.
            Assert.Equal(new int[] { 1, 1, 6 }, new int[] { bars[0], bars[29], bars[30] });
            Assert.Equal(6, barHeights.getMaxValue());

            // a limited gray range is spread over all bars
            histogram.reSampleHistogram(bars, new ValueRange(59, 60), barHeights);
            Assert.Equal(new int[] { 1, 6 }, new int[] { bars[0], bars[127] });
        }
    }
}
