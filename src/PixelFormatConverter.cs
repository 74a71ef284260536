using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace IXVAVIO
{
    // Pixel conversions between camera buffers, RawImage and bitmaps.
    // Gray pixels go to 32 bpp bitmaps as B = G = R = value. Data of more than 8 bits goes to 64 bpp bitmaps as the
    // raw N-bit values in B, G and R (not GDI+'s 13-bit scale), alpha 0xFFFF: every reader and writer of the program
    // keeps to this, and such a bitmap is converted to 32 bpp (highBitRgbToRgb32) before GDI+ draws it.
    public static unsafe class PixelFormatConverter
    {
        private const ulong kOpaqueRgb64 = 0xFFFF000000000000UL;

        // Bits of one color channel: the frame's own info, else what the pixel format holds
        public static int resolveBitsPerColorChannel(ImageInfo info, Bitmap bmp)
        {
            if (info != null && info.BitsPerChannel > 0)
                return info.BitsPerChannel;
            return getBitsPerChannel(bmp);
        }

        // 8 for 24/32 bpp, 16 for 48/64 bpp
        public static int getBitsPerChannel(Bitmap bmp)
        {
            return (Image.GetPixelFormatSize(bmp.PixelFormat) > 32) ? 16 : 8;
        }

        public static Bitmap getOrReAllocateBmp(Bitmap bmp, PixelFormat pxlFormat, int width, int height)
        {
            if (AbstractCameraControll.NeedToReallocBitmap(bmp, width, height, pxlFormat))
                bmp = new Bitmap(width, height, pxlFormat);
            return bmp;
        }

        // Pixels of src into dst of the same size and format
        public static void copy(Bitmap src, Bitmap dst)
        {
            long rowBytes = ((long)src.Width * Image.GetPixelFormatSize(src.PixelFormat) + 7) / 8; // a part byte at the row's end too
            using (BitmapReadLock srcLock = new BitmapReadLock(src))
            using (BitmapWriteLock dstLock = new BitmapWriteLock(dst))
            {
                BitmapData srcData = srcLock.getLockProperties();
                BitmapData dstData = dstLock.getLockProperties();
                for (int y = 0; y < src.Height; y++)
                {
                    Buffer.MemoryCopy((byte*)srcData.Scan0 + y * srcData.Stride, (byte*)dstData.Scan0 + y * dstData.Stride, dstData.Stride, rowBytes);
                }
            }
        }

        public static Bitmap copyWithReAlloc(Bitmap src, Bitmap dst)
        {
            dst = getOrReAllocateBmp(dst, src.PixelFormat, src.Width, src.Height);
            copy(src, dst);
            if ((src.PixelFormat & PixelFormat.Indexed) != 0)
                dst.Palette = src.Palette;
            return dst;
        }

        // Multiplies the color channels in place, limited to the channel's range; alpha is kept
        public static void computeGainRgb(Bitmap bmp, double factor)
        {
            int pxlBytes = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            bool bHighBit = pxlBytes > 4;
            using (BitmapReadWriteLock bmpLock = new BitmapReadWriteLock(bmp))
            {
                BitmapData data = bmpLock.getLockProperties();
                for (int y = 0; y < bmp.Height; y++)
                {
                    byte* pPxl = (byte*)data.Scan0 + y * data.Stride;
                    for (int x = 0; x < data.Width; x++, pPxl += pxlBytes)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            if (bHighBit)
                                ((ushort*)pPxl)[c] = (ushort)Math.Min(((ushort*)pPxl)[c] * factor, 65535.0);
                            else
                                pPxl[c] = (byte)Math.Min(pPxl[c] * factor, 255.0);
                        }
                    }
                }
            }
        }

        public static void uint8ToRgb32(byte* pSrc, Bitmap dst)
        {
            uint8ToRgb32(pSrc, dst, null);
        }

        // Gray bytes (the bitmap's size, no row padding) to a 32 bpp bitmap, gamma corrected when a table is given
        public static void uint8ToRgb32(byte* pSrc, Bitmap dst, GammaLut gammaLut)
        {
            uint normalizer = (gammaLut != null) ? gammaLut.getIndexRangeNormalizer(255) : 0;
            using (BitmapWriteLock dstLock = new BitmapWriteLock(dst))
            {
                BitmapData data = dstLock.getLockProperties();
                for (int y = 0; y < dst.Height; y++)
                {
                    uint* pDst = (uint*)((byte*)data.Scan0 + y * data.Stride);
                    for (int x = 0; x < data.Width; x++, pSrc++)
                    {
                        uint v = (gammaLut != null) ? gammaLut.applyUint(*pSrc, normalizer, 255) : *pSrc;
                        pDst[x] = 0xFF000000u | (v << 16) | (v << 8) | v;
                    }
                }
            }
        }

        public static void uint16ToRgb64(ushort* pSrc, Bitmap dst)
        {
            uint16ToRgb64(pSrc, dst, 16, null);
        }

        // Gray N-bit values (the bitmap's size, no row padding) to a 64 bpp bitmap, gamma corrected when a table is given
        public static void uint16ToRgb64(ushort* pSrc, Bitmap dst, int bpp, GammaLut gammaLut)
        {
            uint maxValue = (uint)((1 << bpp) - 1);
            uint normalizer = (gammaLut != null) ? gammaLut.getIndexRangeNormalizer((int)maxValue) : 0;
            using (BitmapWriteLock dstLock = new BitmapWriteLock(dst))
            {
                BitmapData data = dstLock.getLockProperties();
                for (int y = 0; y < dst.Height; y++)
                {
                    ulong* pDst = (ulong*)((byte*)data.Scan0 + y * data.Stride);
                    for (int x = 0; x < data.Width; x++, pSrc++)
                    {
                        ulong v = (gammaLut != null) ? gammaLut.applyUint(*pSrc, normalizer, maxValue) : *pSrc;
                        pDst[x] = kOpaqueRgb64 | (v << 32) | (v << 16) | v;
                    }
                }
            }
        }

        // 12-bit packed (two pixels in three bytes, "Mono12Packed": AAAAAAAA BBBBAAAA BBBBBBBB, high bits in the
        // outer bytes) to one value a ushort
        public static void uint12ToUint16(byte* pSrc, ushort* pDst, int width, int height)
        {
            long numPixels = (long)width * height;
            long i;
            for (i = 0; i + 1 < numPixels; i += 2, pSrc += 3)
            {
                pDst[i] = (ushort)((pSrc[0] << 4) | (pSrc[1] & 0x0F));
                pDst[i + 1] = (ushort)((pSrc[2] << 4) | (pSrc[1] >> 4));
            }
            if (i < numPixels)
                pDst[i] = (ushort)((pSrc[0] << 4) | (pSrc[1] & 0x0F));
        }

        // A 48/64 bpp bitmap of N-bit values to 32 bpp (the top 8 bits); bits outside 9..16 (not known) count as 16
        public static void highBitRgbToRgb32(Bitmap src, int bits, Bitmap dst)
        {
            int shift = ((bits > 8 && bits <= 16) ? bits : 16) - 8;
            int pxlBytes = Image.GetPixelFormatSize(src.PixelFormat) / 8;
            using (BitmapReadLock srcLock = new BitmapReadLock(src))
            using (BitmapWriteLock dstLock = new BitmapWriteLock(dst))
            {
                BitmapData srcData = srcLock.getLockProperties();
                BitmapData dstData = dstLock.getLockProperties();
                for (int y = 0; y < src.Height; y++)
                {
                    byte* pSrc = (byte*)srcData.Scan0 + y * srcData.Stride;
                    uint* pDst = (uint*)((byte*)dstData.Scan0 + y * dstData.Stride);
                    for (int x = 0; x < srcData.Width; x++, pSrc += pxlBytes)
                    {
                        ushort* p = (ushort*)pSrc;
                        uint b = Math.Min((uint)(p[0] >> shift), 255u);
                        uint g = Math.Min((uint)(p[1] >> shift), 255u);
                        uint r = Math.Min((uint)(p[2] >> shift), 255u);
                        pDst[x] = 0xFF000000u | (r << 16) | (g << 8) | b;
                    }
                }
            }
        }

        // A 32 bpp bitmap to gray bytes, the mean of B, G and R
        public static void rgb32AvgToUint8(Bitmap src, byte* pDst, int dstStride)
        {
            using (BitmapReadLock srcLock = new BitmapReadLock(src))
            {
                BitmapData data = srcLock.getLockProperties();
                for (int y = 0; y < src.Height; y++)
                {
                    byte* pSrc = (byte*)data.Scan0 + y * data.Stride;
                    byte* pRow = pDst + (long)y * dstStride;
                    for (int x = 0; x < data.Width; x++, pSrc += 4)
                    {
                        pRow[x] = (byte)((pSrc[0] + pSrc[1] + pSrc[2]) / 3);
                    }
                }
            }
        }

        // Gray 8 bits to 32 bpp, gray 16 bits to 64 bpp (big-endian samples are swapped in place first), RGB8/RGBA8
        // to 24/32 bpp; bmp is re-used when it fits
        public static Bitmap rawImageToBmp(RawImage* pImg, Bitmap bmp)
        {
            int width = pImg->getWidth();
            int height = pImg->getHeight();
            RawImage.RawImageFormat fmt = pImg->getFormat();
            switch (fmt)
            {
                case RawImage.RawImageFormat.GRAY8:
                    bmp = getOrReAllocateBmp(bmp, PixelFormat.Format32bppRgb, width, height);
                    uint8ToRgb32(pImg->getData(), bmp);
                    break;
                case RawImage.RawImageFormat.GRAY16:
                    if (pImg->isBigEndian())
                    {
                        ushort* p = pImg->getDataUint16();
                        for (long i = (long)width * height - 1; i >= 0; i--)
                            p[i] = (ushort)((p[i] << 8) | (p[i] >> 8));
                        pImg->setBigEndian(false);
                    }
                    bmp = getOrReAllocateBmp(bmp, PixelFormat.Format64bppArgb, width, height);
                    uint16ToRgb64(pImg->getDataUint16(), bmp);
                    break;
                case RawImage.RawImageFormat.RGB8:
                case RawImage.RawImageFormat.RGBA8:
                    bmp = getOrReAllocateBmp(bmp, (fmt == RawImage.RawImageFormat.RGB8) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb, width, height);
                    using (BitmapWriteLock bmpLock = new BitmapWriteLock(bmp))
                    {
                        BitmapData data = bmpLock.getLockProperties();
                        for (int y = 0; y < height; y++)
                        {
                            Buffer.MemoryCopy(pImg->getData() + (long)y * pImg->getStride(), (byte*)data.Scan0 + y * data.Stride, data.Stride, pImg->getStride());
                        }
                    }
                    break;
            }
            return bmp;
        }
    }
}
