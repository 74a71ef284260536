using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public unsafe partial class TiffFile : IDisposable
    {
        LineBuffer* _pLineBuf = null;
        private string _bitsPerPxlParseBuf;

        public Bitmap loadGrayscale(string filename)
        {
            using (CLangString lngStr = new CLangString(filename))
            {
                return loadGrayscale(lngStr);
            }
        }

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

        public static string getLibVersion()
        {
            sbyte* pStr = NativeMethods.TIFFGetVersion();
            if (pStr != null)
            {
                return new string(pStr);
            }
            else
            {
                return "Not available";
            }
        }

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

            if (pImg->getWidth() == bmp.Width &&
                pImg->getHeight() == bmp.Height)
            {
                PixelFormat bmpFormat = bmp.PixelFormat;

                switch (pImg->getFormat())
                {
                    case RawImage.RawImageFormat.RIF_MONO_64BITS:
                        return bmpFormat == PixelFormat.Format64bppArgb;
                    case RawImage.RawImageFormat.RIF_RGB_24BITS:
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

        #region Cleanup
        private void deallocBuffer()
        {
            if (_pLineBuf != null)
            {
                LineBuffer* pLineBuf = _pLineBuf;
                pLineBuf->clear();
                NativeMethods.delete((void*)pLineBuf, 16UL);
                _pLineBuf = null;
            }
        }

        void cleanUpAndSuppressFinalize()
        {
            deallocBuffer();
        }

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
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
