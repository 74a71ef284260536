/*
 * Holds a video frame's width, height and bits per pixel. The bitmap and size constructors take
 * the depth from the shared static default, and the parameterless one leaves all three fields at
 * zero. op_Assign copies another descriptor into this one and returns it for chaining.
 */
using System;
using System.Drawing;


namespace IXVAVIO
{

    public class VideoImgDesc
    {
        public UInt32 WidthPixels;
        public UInt32 HeightPixels;
        public UInt32 BitsPerPixel;

        /// <summary>
        /// The depth comes from the static default, not from the bitmap's pixel format.
        /// </summary>
        public VideoImgDesc ( Bitmap bmp ) // not all CDA frames are bitmap32
        {
            WidthPixels = (UInt32)bmp.Width;
            HeightPixels = (UInt32)bmp.Height;
            BitsPerPixel = kVideoImageDefaultBitsPerPxl;
        }

        public VideoImgDesc ( UInt32 wPxls, UInt32 hPxls )
        {
            WidthPixels = wPxls;
            HeightPixels = hPxls;
            BitsPerPixel = kVideoImageDefaultBitsPerPxl;
        }

        public VideoImgDesc ()
        {
            WidthPixels = 0;
            HeightPixels = 0;
            BitsPerPixel = 0;
        }

        public VideoImgDesc op_Assign(VideoImgDesc other)
        {
            this.WidthPixels = other.WidthPixels;
            this.HeightPixels = other.HeightPixels;
            this.BitsPerPixel = other.BitsPerPixel;

            return this;
        }

        public static UInt32 kVideoImageDefaultBitsPerPxl = 8;
     } // end 'class' VideoImgDesc
} // end 'namespace' IXVAVIO
