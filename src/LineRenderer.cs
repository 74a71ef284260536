/*
 * Plots a single-pixel line into a gray 8- or 16-bit RawImage by Bresenham's integer error
 * stepping, after turning the color into one gray level; other formats are left unchanged.
 */
using System;
using System.Drawing;

namespace IXVAVIO
{
    // Draws a one pixel wide line into a gray 8- or 16-bit image (Bresenham); both ends lie inside the image
    public static class LineRenderer
    {
        public static unsafe void drawLine(Point pt1, Point pt2, Color c, RawImage* pImg)
        {
            RawImage.RawImageFormat fmt = pImg->getFormat();
            if (fmt != RawImage.RawImageFormat.GRAY8 && fmt != RawImage.RawImageFormat.GRAY16)
                return;

            ushort gray = (fmt == RawImage.RawImageFormat.GRAY8) ? Colors.colorToGray8(c) : Colors.colorToGrayByBits(c, pImg->getBitsPerChannel());
            int dx = Math.Abs(pt2.X - pt1.X), sx = pt1.X < pt2.X ? 1 : -1;
            int dy = -Math.Abs(pt2.Y - pt1.Y), sy = pt1.Y < pt2.Y ? 1 : -1;
            // The error mixes both axes, dy being negative: from (0,0) to (3,1), err starts at 2
            // and the pixels set are (0,0), (1,0), (2,1), (3,1).
            int err = dx + dy;
            int x = pt1.X, y = pt1.Y;
            while (true)
            {
                byte* pRow = pImg->getData() + (long)y * pImg->getStride();
                if (fmt == RawImage.RawImageFormat.GRAY8)
                    pRow[x] = (byte)gray;
                else
                    ((ushort*)pRow)[x] = gray;

                // Tested after plotting, so both ends are drawn and equal ends give one pixel.
                if (x == pt2.X && y == pt2.Y)
                    break;
                int e2 = 2 * err;
                // Both steps can fire in one pass, which makes a diagonal move.
                if (e2 >= dy) { err += dy; x += sx; }
                if (e2 <= dx) { err += dx; y += sy; }
            }
        }
    }
}
