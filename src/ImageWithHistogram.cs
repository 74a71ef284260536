using System;
using System.Drawing;

namespace IXVAVIO
{
    // A frame taken over from the camera thread, with its histogram. The bitmap is copied: the display slot it comes from is reused.
    public class ImageWithHistogram
    {
        private Bitmap _bmp;
        private int _bitsPerPixel;
        private Histogram _histogram;

        public ImageWithHistogram(Bitmap bmp, int bitsPerChannel, DateTime timeStamp)
        {
            _bmp = PixelFormatConverter.copyWithReAlloc(bmp, null);
            _bitsPerPixel = bitsPerChannel;
            // Null until computeImageHistogram runs. updateBitmap does not clear it, so it can
            // still describe the previous bitmap.
            _histogram = null;
        }

        public Bitmap getBitmap() { return _bmp; }

        // bits per color channel
        public int getBitsPerPixel() { return _bitsPerPixel; }

        public void updateBitmap(Bitmap bmp, int bitsPerPixel)
        {
            // Keeps the given bitmap itself, unlike the constructor, which copies.
            _bmp = bmp;
            _bitsPerPixel = bitsPerPixel;
        }

        public void computeImageHistogram()
        {
            _histogram = Histogram.fromBitmap(_bmp, _bitsPerPixel);
        }

        public Histogram getHistogram() { return _histogram; }
    }
}
