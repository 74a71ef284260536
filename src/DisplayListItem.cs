/*
 * Abstract base for display list entries. Each entry renders in two ways: into a RawImage through
 * a pointer, or into a Bitmap through Graphics. The shared helpers turn relative [0, 1]
 * coordinates into pixel coordinates by scaling with the largest valid pixel index and then
 * clamping into the image.
 */
using System.Drawing;

namespace IXVAVIO
{
    public abstract class DisplayListItem
    {
        public abstract unsafe void render(DrawItemStyles styles, RawImage* pImg, TextBitmapsCache cache);
        public abstract void render(Bitmap bmp, DrawItemStyles styles, Graphics g);


        public unsafe Size getImgMaxCoords(RawImage* pImg)
        {
            // The largest index is used instead of the size so that a relative 1.0 lands on the
            // last pixel; a 640x480 image gives (639, 479).
            var maxCoords = new Size(pImg->Width-1, pImg->Height-1);
            return maxCoords;
        }

        public Size getImgMaxCoords(Bitmap bmp)
        {
            var maxCoords = new Size(bmp.Width-1, bmp.Height-1);
            return maxCoords;
        }

        public SizeF getImgMaxCoordF(Bitmap bmp)
        {
            float wd = bmp.Width - 1.0f;
            float hgt = bmp.Height - 1.0f;
            SizeF maxCoords = new SizeF(wd, hgt);
            return maxCoords;
        }


        /// <summary>
        /// Relative (0.5, 1.0) with maximum (639, 479) gives (319, 479) after truncation. The clamp
        /// pulls values from outside [0, 1] back onto the image border, and negative values are
        /// truncated toward zero before they are clamped.
        /// </summary>
        protected Point pointToImgCoords(Size maxCoords, PointF point)
        {
            var pt = new Point((int)(point.X * (float)maxCoords.Width),
                                    (int)(point.Y * (float)maxCoords.Height));
            return clamp(pt, maxCoords);
        }

        protected Size sizeToSizeInt(SizeF size)
        {
            var sizeOut = new Size((int)size.Width, (int)size.Height);
            return sizeOut;
        }

        protected float clampNormalized(float value)
        {
            if (value < 0.0f)
                return 0.0f;

            if (value > 1.0f)
                return 1.0f;

            return value;
        }

        protected Size clamp(Size size, Size minMax)
        {
            // Each dimension is limited on its own to the range from 0 to the matching maximum.
            var height = size.Height < 0 ? 0 : size.Height > minMax.Height ? minMax.Height : size.Height;
            var width = size.Width < 0 ? 0 : size.Width > minMax.Width ? minMax.Width : size.Width;

            return new Size(width, height);
        }

        /// <summary>
        /// Same bounds as the Size overload: x is kept in [0, Width] and y in [0, Height].
        /// </summary>
        protected Point clamp(Point point, Size minMax)
        {
            var y = point.Y < 0 ? 0 : point.Y > minMax.Height ? minMax.Height : point.Y;
            var x = point.X < 0 ? 0 : point.X > minMax.Width ? minMax.Width : point.X;

            return new Point(x, y);
        }
        
        protected int clamp(int val, int minVal, int maxVal)
        {
            if (val < minVal)
                return minVal;

            if (val > maxVal)
                return maxVal;

            return val;
        }

    }
}
