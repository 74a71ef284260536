using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // The I420 input image of the VP8 encoder (a libvpx vpx_image_t). The encoder copies each frame it is given,
    // so the pool holds one image that every frame of a video reuses.
    public class VpxImgPool
    {
        private const int kImgFmtI420 = 0x102;      // VPX_IMG_FMT_I420 (vpx_image.h)

        // The leading fields of vpx_image_t (vpx_image.h), up to the planes and their strides
        [StructLayout(LayoutKind.Sequential)]
        private struct VpxImage
        {
            public uint fmt, cs, range, w, h, bitDepth, dW, dH, rW, rH, xChromaShift, yChromaShift;
            public IntPtr planeY, planeU, planeV, planeA;
            public int strideY, strideU, strideV, strideA;
        }

        [DllImport("vpx")]
        private static extern IntPtr vpx_img_alloc(IntPtr img, int fmt, uint width, uint height, uint align);

        [DllImport("vpx")]
        private static extern void vpx_img_free(IntPtr img);

        private IntPtr _pImg;
        private VpxImage _img;

        public VpxImgPool(uint width, uint height)
        {
            _pImg = vpx_img_alloc(IntPtr.Zero, kImgFmtI420, width, height, 1);
            if (_pImg != IntPtr.Zero)
                _img = (VpxImage)Marshal.PtrToStructure(_pImg, typeof(VpxImage));
        }

        public bool isAllocated()
        {
            return _pImg != IntPtr.Zero;
        }

        public IntPtr getImage()
        {
            return _pImg;
        }

        // Converts a bitmap into the image as 32-bit RGB (BT.601, video range); a larger bitmap is cropped
        public unsafe void copyFromRgb32(Bitmap bmp)
        {
            int width = Math.Min(bmp.Width, (int)_img.dW);
            int height = Math.Min(bmp.Height, (int)_img.dH);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    byte* pSrc = (byte*)data.Scan0 + y * data.Stride;
                    byte* pY = (byte*)_img.planeY + y * _img.strideY;
                    byte* pU = (byte*)_img.planeU + (y / 2) * _img.strideU;
                    byte* pV = (byte*)_img.planeV + (y / 2) * _img.strideV;
                    for (int x = 0; x < width; x++, pSrc += 4)
                    {
                        int b = pSrc[0], g = pSrc[1], r = pSrc[2];
                        pY[x] = (byte)(((66 * r + 129 * g + 25 * b + 128) >> 8) + 16);
                        if (((x | y) & 1) == 0)
                        {
                            pU[x / 2] = (byte)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
                            pV[x / 2] = (byte)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
                        }
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        public void destruct()
        {
            if (_pImg != IntPtr.Zero)
            {
                vpx_img_free(_pImg);
                _pImg = IntPtr.Zero;
            }
        }
    }
}
