/*
 * Wraps the target RawImage in a BitmapDesc, asks the TextBitmap how much of the text fits from
 * pos, and blends that region row by row. Both bit depths share one loop that differs only in how
 * the gray value is computed and in the pixel size.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace IXVAVIO
{
    // Blends the anti-aliased ARGB text of a TextBitmap into gray 8- and 16-bit images, by the text's alpha
    public static unsafe class Blitter
    {
        // The text at pos, clipped to the image
        public static void blit(TextBitmap txt, Point pos, RawImage* pImg)
        {
            BitmapDesc desc = new BitmapDesc();
            desc._pData = pImg->getData();
            desc._width = pImg->getWidth();
            desc._height = pImg->getHeight();
            desc._stride = pImg->getStride();

            Size size = txt.getBlitRegionSize(pos, BmpHelpers.getBmpMaxCoords(&desc));
            // Nothing is drawn when the text lies fully outside the image, and images other than
            // GRAY8 and GRAY16 are left as they are.
            if (size.Width <= 0 || size.Height <= 0)
                return;

            if (pImg->getFormat() == RawImage.RawImageFormat.GRAY8)
                blitUint8(txt, pos, size, &desc);
            else if (pImg->getFormat() == RawImage.RawImageFormat.GRAY16)
                blitUint16N(txt, pos, size, pImg->getBitsPerChannel(), &desc);
        }

        // size: the region inside the image (TextBitmap.getBlitRegionSize)
        public static void blitUint8(TextBitmap txt, Point pos, Size size, BitmapDesc* bmp)
        {
            blitGray(txt, pos, size, 8, bmp);
        }

        public static void blitUint16N(TextBitmap txt, Point pos, Size size, int bits, BitmapDesc* bmp)
        {
            blitGray(txt, pos, size, bits, bmp);
        }

        private static void blitGray(TextBitmap txt, Point pos, Size size, int bits, BitmapDesc* bmp)
        {
            using (BitmapReadLock txtLock = new BitmapReadLock(txt.getCachedTextBitmap()))
            {
                BitmapData txtData = txtLock.getLockProperties();
                for (int y = 0; y < size.Height; y++)
                {
                    // Text rows start at the text's own origin and image rows at pos, so the
                    // region is always taken from the text's top left corner.
                    byte* pSrc = (byte*)txtData.Scan0 + y * txtData.Stride;        // B, G, R, A
                    byte* pRow = bmp->_pData + (pos.Y + y) * bmp->_stride;
                    for (int x = 0; x < size.Width; x++, pSrc += 4)
                    {
                        uint alpha = pSrc[3];
                        if (alpha == 0)
                            continue;

                        Color c = Color.FromArgb(pSrc[2], pSrc[1], pSrc[0]);
                        uint gray = (bits == 8) ? Colors.colorToGray8(c) : Colors.colorToGrayByBits(c, bits);
                        // The result is (gray * alpha + old * (255 - alpha)) / 255: gray 255 over
                        // an old 0 at alpha 128 gives 128, and alpha 255 leaves the gray alone.
                        if (bits == 8)
                        {
                            byte* p = pRow + pos.X + x;
                            *p = (byte)((gray * alpha + *p * (255 - alpha)) / 255);
                        }
                        else
                        {
                            // The cast comes before the offset is added, so pos.X + x counts
                            // 2-byte pixels rather than bytes within the row.
                            ushort* p = (ushort*)pRow + pos.X + x;
                            *p = (ushort)((gray * alpha + *p * (255 - alpha)) / 255);
                        }
                    }
                }
            }
        }
    }
}
