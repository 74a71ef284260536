/*
 * Builds gray level histograms from bitmaps and reduces them to bar heights for drawing.
 * fromBitmap locks the bitmap as 8-bit or 16-bit channels, weights each pixel's red, green and
 * blue into one gray value and counts it in the bin array. The range methods and reSampleHistogram
 * then read that same array: gray range 0..bins-1, sample range 0..largest bin, and resampling
 * sums neighbouring bins into a requested number of bars.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using IXVAVIO;

namespace IXVAVIO
{
  public delegate void MouseMoved(int x, int y, float gray);
  public delegate int LookupTableProgress(int progress);

  // Gray level histogram of an image: one bin per gray level, 2^bits bins.
  public class Histogram
  {
    private int[] _bins;

    public Histogram(int bitsPerChannel)
    {
      // A shift gives the bin count: 8 bits makes 256 bins, 16 bits makes 65536.
      _bins = new int[1 << bitsPerChannel];
    }

    // Counts the gray levels (weights of Colors.kColChannelsToGrayDouble) of a 32-bit bitmap, or of a 48/64-bit bitmap
    // holding bitsPerChannel bits per channel.
    public static unsafe Histogram fromBitmap(Bitmap bmp, int bitsPerChannel)
    {
      // Formats above 32 bits per pixel (48 or 64) are read as 16-bit channels, everything else as
      // 8-bit channels.
      bool bHighBits = Image.GetPixelFormatSize(bmp.PixelFormat) > 32;
      // High bit depths are clamped to 8..16, so 12 gives 4096 bins and 20 gives 65536; 8-bit
      // bitmaps get 256 bins.
      Histogram histogram = new Histogram(bHighBits ? Math.Min(Math.Max(bitsPerChannel, 8), 16) : 8);
      int[] bins = histogram._bins;
      double[] w = Colors.kColChannelsToGrayDouble;
      // LockBits converts to the requested layout, so below every pixel is four channels in blue,
      // green, red, alpha order.
      BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly,
                                     bHighBits ? PixelFormat.Format64bppArgb : PixelFormat.Format32bppArgb);
      try
      {
        for (int y = 0; y < data.Height; ++y)
        {
          // Rows are stepped by Stride, not Width*4, because rows may be padded.
          byte* row = (byte*)data.Scan0 + y * data.Stride;
          for (int x = 0; x < data.Width; ++x)
          {
            int gray;
            if (bHighBits)
            {
              ushort* p = (ushort*)row + x * 4;
              // p[2], p[1] and p[0] are red, green and blue, matching the order of w[0], w[1] and
              // w[2].
              gray = (int)(p[2] * w[0] + p[1] * w[1] + p[0] * w[2]);
            }
            else
            {
              byte* p = row + x * 4;
              gray = (int)(p[2] * w[0] + p[1] * w[1] + p[0] * w[2]);
            }
            // Gray values past the last bin are counted in the last bin instead of indexing past
            // the array.
            ++bins[Math.Min(gray, bins.Length - 1)];
          }
        }
      }
      finally
      {
        bmp.UnlockBits(data);
      }
      return histogram;
    }

    /// <summary>
    /// Returns the live array, so changes made by the caller alter this histogram.
    /// </summary>
    public int[] getHistogramData() { return _bins; }

    public int getNumberOfBins() { return _bins.Length; }

    public void copyGrayscaleRangeTo(ValueRange range)
    {
      range.set(0, _bins.Length - 1);
    }

    public void copySampleCountRangeTo(ValueRange range)
    {
      // An all-zero histogram gives the range 0..0.
      int max = 0;
      foreach (int count in _bins)
        max = Math.Max(max, count);
      range.set(0, max);
    }

    public void reSampleHistogram(int[] outBars, ValueRange outBarHeightRange)
    {
      reSampleHistogram(outBars, null, outBarHeightRange);
    }

    // Sums the bins of the gray range xLimit (all bins when null) into outBars.Length bars; outBarHeightRange gets 0..highest bar
    public void reSampleHistogram(int[] outBars, ValueRange xLimit, ValueRange outBarHeightRange)
    {
      long first = 0, last = _bins.Length - 1;
      if (xLimit != null && xLimit.isDefined())
      {
        // Limits are clamped into the bin range and last is kept at or above first, so an inverted
        // limit still yields one bin.
        first = Math.Max(0, Math.Min(xLimit.getMinValue(), last));
        last = Math.Max(first, Math.Min(xLimit.getMaxValue(), last));
      }
      long numBins = last - first + 1;
      int max = 0;
      for (int i = 0; i < outBars.Length; ++i)
      {
        // Integer division spreads bins over bars: 256 bins into 100 bars gives bar 0 bins 0..1,
        // bar 1 bins 2..4.
        long binStart = first + i * numBins / outBars.Length;
        // With more bars than bins, neighbouring bars repeat a bin: 4 bins into 8 bars gives bars
        // 0 and 1 both bin 0.
        long binEnd = Math.Max(first + (i + 1) * numBins / outBars.Length, binStart + 1); // a bar shows at least one bin
        int sum = 0;
        for (long bin = binStart; bin < binEnd; ++bin)
          sum += _bins[bin];
        outBars[i] = sum;
        max = Math.Max(max, sum);
      }
      outBarHeightRange.set(0, max);
    }
  }
}
