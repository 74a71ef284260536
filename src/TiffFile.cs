/*
 * Reads and writes single-channel gray TIFF files through LibTiff.Net. Saving takes the first
 * channel of a 24 to 64 bpp bitmap; loading fills a RawImage or a Bitmap. The bits actually in use
 * (9 to 16) travel as "BitsPerPixel=N" in the image description. A save writes that text, and
 * isGrayscale reads it back on load. All paths share one scan-line buffer owned by the instance,
 * so calls on one instance must not overlap. Dispose drops that buffer. The public string
 * overloads wrap the file name in a CLangString that is disposed once the private overload
 * returns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace IXVAVIO
{
    public unsafe partial class TiffFile : IDisposable
    {
        /// <summary>
        /// isGrayscale parses the digits after this prefix; for example, "BitsPerPixel=12" yields
        /// 12.
        /// </summary>
        private const string kBitsPerPixelTag = "BitsPerPixel=";      // image description of the files saved here

        /// <summary>
        /// It only grows, so one instance reuses it across files of the same or smaller line size.
        /// </summary>
        private byte[] _lineBuf = null;         // one scan line
        /// <summary>
        /// Holds the description text of the last file checked by isGrayscale.
        /// </summary>
        private string _bitsPerPxlParseBuf;

        public Bitmap loadGrayscale(string filename)
        {
            using (CLangString lngStr = new CLangString(filename))
            {
                return loadGrayscale(lngStr);
            }
        }

        /// <summary>
        /// The U1 attribute marshals the bool result as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool loadGrayscale(RawImage* pImg, string filename)
        {
            using (CLangString lngStr = new CLangString(filename))
            {
                return loadGrayscale(pImg, lngStr);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isGrayscale(string filename, ref int bitsPerSample)
        {
            using (CLangString lngStr = new CLangString(filename))
            {
                return isGrayscale(lngStr, ref bitsPerSample);
            }
        }

        /// <summary>
        /// Falls back to fixed text when the library returns null.
        /// </summary>
        public static string getLibVersion()
        {
            string version = Tiff.GetVersion();
            if (version != null)
            {
                return version;
            }
            else
            {
                return "Not available";
            }
        }

        /// <summary>
        /// These are exactly the formats of 3, 4, 6 or 8 bytes a pixel that saveGrayscale knows how
        /// to read. A null bitmap counts as unsupported.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPixelFormatSupported(Bitmap bmp)
        {
            if (bmp == null)
                return false;

            return bmp.PixelFormat == PixelFormat.Format64bppArgb ||
                    bmp.PixelFormat == PixelFormat.Format48bppRgb ||
                    bmp.PixelFormat == PixelFormat.Format32bppArgb ||
                    bmp.PixelFormat == PixelFormat.Format32bppRgb ||
                    bmp.PixelFormat == PixelFormat.Format24bppRgb;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool isBmpCompatibleWithGrayscale(RawImage* pImg, Bitmap bmp)
        {
            if (bmp == null)
                return false;

            // Width and height must match before the pixel format is compared.
            if (pImg->getWidth() == bmp.Width &&
                pImg->getHeight() == bmp.Height)
            {
                PixelFormat bmpFormat = bmp.PixelFormat;

                switch (pImg->getFormat())
                {
                    // GRAY16 pairs only with 64 bpp ARGB and RGB8 only with 24 bpp RGB. GRAY8 and
                    // every other raw format are never compatible.
                    case RawImage.RawImageFormat.GRAY16:
                        return bmpFormat == PixelFormat.Format64bppArgb;
                    case RawImage.RawImageFormat.RGB8:
                        return bmpFormat == PixelFormat.Format24bppRgb;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        // The first channel (gray) of a 24 to 64 bpp bitmap as a gray TIFF: 16-bit samples from a 48/64 bpp bitmap,
        // with the bits in use (9 to 16) in the image description, else 8-bit samples
        public void saveGrayscale(Bitmap image, string filename, int bitsPerPixel, MessageBundle messages)
        {
            if (!isPixelFormatSupported(image))
                throw new Exception(string.Format(messages.getLocalizedString("VideoRecordErrorInvalidMedia"), image.PixelFormat));

            // Bytes per pixel: 24 bpp gives 3, 32 gives 4, 48 gives 6, 64 gives 8. Only 6 or 8
            // yields 2-byte (16-bit) samples.
            int pxlBytes = Image.GetPixelFormatSize(image.PixelFormat) / 8;
            int sampleBytes = (pxlBytes > 4) ? 2 : 1;
            using (Tiff tif = Tiff.Open(filename, "w"))
            {
                // Tiff.Open returns null when the file cannot be created; that becomes the
                // localized file-save error naming the file.
                if (tif == null)
                    throw new Exception(string.Format(messages.getLocalizedString("MainErrorFileSave"), filename));

                tif.SetField(TiffTag.IMAGEWIDTH, image.Width);
                tif.SetField(TiffTag.IMAGELENGTH, image.Height);
                tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tif.SetField(TiffTag.BITSPERSAMPLE, sampleBytes * 8);
                tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                // The whole image is written as a single strip.
                tif.SetField(TiffTag.ROWSPERSTRIP, image.Height);
                // The tag is written only for 16-bit output with 9 to 16 bits. For example, a 48
                // bpp bitmap saved with bitsPerPixel 12 gets "BitsPerPixel=12". Any 8-bit output,
                // or a value of 8 or below, gets no description.
                if (sampleBytes == 2 && bitsPerPixel > 8 && bitsPerPixel <= 16)
                    tif.SetField(TiffTag.IMAGEDESCRIPTION, kBitsPerPixelTag + bitsPerPixel);

                // One gray line: for example, width 640 with 2-byte samples needs 1280 bytes.
                allocBuffer(image.Width * sampleBytes);
                using (BitmapReadLock bmpLock = new BitmapReadLock(image))
                {
                    BitmapData data = bmpLock.getLockProperties();
                    for (int y = 0; y < image.Height; y++)
                    {
                        // Rows start at Scan0 plus y times Stride, since Stride can exceed width
                        // times pixel size because of padding.
                        byte* pSrc = (byte*)data.Scan0 + y * data.Stride;
                        for (int x = 0; x < image.Width; x++, pSrc += pxlBytes)
                        {
                            // Takes byte 0, and for 16-bit output also byte 1, of each pixel in
                            // memory order. The remaining channel bytes are skipped by advancing
                            // pSrc by pxlBytes.
                            _lineBuf[x * sampleBytes] = pSrc[0];
                            if (sampleBytes == 2)
                                _lineBuf[x * 2 + 1] = pSrc[1];
                        }
                        tif.WriteScanline(_lineBuf, y);
                    }
                }
            }
        }

        // 8 or 16 bits per pixel as 64 bpp (raw values) or 32 bpp; null when the file is no such gray image
        private Bitmap loadGrayscale(CLangString filename)
        {
            // The raw image lives on the stack so its address can be passed. The finally block
            // frees its data whether loading fails, succeeds or conversion throws.
            RawImage img = new RawImage();
            try
            {
                if (!loadGrayscale(&img, filename))
                    return null;
                return PixelFormatConverter.rawImageToBmp(&img, null);
            }
            finally
            {
                img.free();
            }
        }

        // Into GRAY8 or GRAY16 (re-allocated when it does not fit), with the bits in use
        private bool loadGrayscale(RawImage* pImg, CLangString filename)
        {
            // The using block closes the file on every return path, including the early false
            // returns.
            using (Tiff tif = Tiff.Open(filename.Value, "r"))
            {
                int bits = 0;
                if (tif == null || !isGrayscale(tif, ref bits))
                    return false;

                int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                // isGrayscale has already limited bits per sample to 8 or 16, so any value other
                // than 8 means GRAY16.
                RawImage.RawImageFormat fmt = (tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt() == 8) ? RawImage.RawImageFormat.GRAY8 : RawImage.RawImageFormat.GRAY16;
                // The target keeps its memory when it already fits the format and size, and is
                // only reallocated otherwise.
                if (pImg->isReAllocNeeded(fmt, width, height))
                    pImg->allocate(fmt, width, height);

                allocBuffer(tif.ScanlineSize());
                for (int y = 0; y < height; y++)
                {
                    // A failed read returns false, leaving the rows before it already copied into
                    // pImg.
                    if (!tif.ReadScanline(_lineBuf, y))
                        return false;
                    // The row offset is computed as a long so that y times stride cannot overflow
                    // int on large images.
                    Marshal.Copy(_lineBuf, 0, (IntPtr)(pImg->getData() + (long)y * pImg->getStride()), pImg->getStride());
                }
                // This is the bits-in-use value from the description when present, otherwise 8 or
                // 16 from the sample size.
                pImg->setBitsPerChannel(bits);
                pImg->setBigEndian(false);
                return true;
            }
        }

        private bool isGrayscale(CLangString filename, ref int bitsPerSample)
        {
            using (Tiff tif = Tiff.Open(filename.Value, "r"))
            {
                // A file that cannot be opened is reported as not gray.
                return tif != null && isGrayscale(tif, ref bitsPerSample);
            }
        }

        // One sample a pixel, black is zero, 8 or 16 bits a sample; bitsPerSample: the bits in use when the file tells them
        private bool isGrayscale(Tiff tif, ref int bitsPerSample)
        {
            // PHOTOMETRIC is read without a default, so a file lacking it is rejected. Samples per
            // pixel and bits per sample fall back to the library's defaults when absent.
            FieldValue[] photometric = tif.GetField(TiffTag.PHOTOMETRIC);
            int samples = tif.GetFieldDefaulted(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
            int bits = tif.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt();
            if (photometric == null || (Photometric)photometric[0].ToInt() != Photometric.MINISBLACK || samples != 1 || (bits != 8 && bits != 16))
                return false;

            // The ref argument changes only on success; every false return leaves the caller's
            // value untouched.
            bitsPerSample = bits;
            FieldValue[] description = tif.GetField(TiffTag.IMAGEDESCRIPTION);
            if (description != null)
            {
                _bitsPerPxlParseBuf = description[0].ToString();
                int bitsInUse;
                // Without the prefix, or with a suffix that is not an integer, the sample size
                // stays. Otherwise the parsed number is taken as is.
                if (_bitsPerPxlParseBuf.StartsWith(kBitsPerPixelTag) && int.TryParse(_bitsPerPxlParseBuf.Substring(kBitsPerPixelTag.Length), out bitsInUse))
                    bitsPerSample = bitsInUse;
            }
            return true;
        }

        private void allocBuffer(int size)
        {
            // Allocates only when the buffer is missing or too short, so growing never copies the
            // old contents.
            if (_lineBuf == null || _lineBuf.Length < size)
                _lineBuf = new byte[size];
        }

        #region Cleanup
        private void deallocBuffer()
        {
            _lineBuf = null;
        }

        void cleanUpAndSuppressFinalize()
        {
            deallocBuffer();
        }

        /// <summary>
        /// Both branches do the same thing: they drop the line buffer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                cleanUpAndSuppressFinalize();
            }
            else
            {
                cleanUpAndSuppressFinalize();
            }
        }

        public void Dispose()
        {
            // Finalization is suppressed after the buffer is released, as in the usual dispose
            // pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
