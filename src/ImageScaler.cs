using System;

namespace IXVAVIO
{
    // Bilinear zoom of 32-bit pixels. The native float, int and SSE2 variants of the scaler threads are this one function.
    public static class ImageScaler
    {
        // Scales the whole src region to the size of the dst region, writing only dst's band of lines.
        public static unsafe void scaleByAlgoBilinear_NoBounds(ImgRect* src, ImgRect* dst)
        {
            float xRatio = (float)src->width / dst->width;
            float yRatio = (float)src->height / dst->height;
            int endLine = dst->firstLine + dst->numLines;
            for (int y = dst->firstLine; y < endLine; ++y)
            {
                // Maps pixel centers, clamped at 0. Scaling 4 source rows to 8 gives yRatio 0.5,
                // so y 3 reads sy 1.25: rows 1 and 2 with fy 0.25.
                float sy = Math.Max(0f, (y + 0.5f) * yRatio - 0.5f);
                int y0 = Math.Min((int)sy, src->height - 1);
                // On the last source row y1 equals y0, so the blend never reads past the buffer.
                int y1 = Math.Min(y0 + 1, src->height - 1);
                float fy = sy - y0;
                byte* row0 = (byte*)src->data + y0 * src->stride;
                byte* row1 = (byte*)src->data + y1 * src->stride;
                byte* pDst = (byte*)dst->data + y * dst->stride;
                for (int x = 0; x < dst->width; ++x, pDst += 4)
                {
                    float sx = Math.Max(0f, (x + 0.5f) * xRatio - 0.5f);
                    int x0 = Math.Min((int)sx, src->width - 1);
                    int x1 = Math.Min(x0 + 1, src->width - 1);
                    float fx = sx - x0;
                    for (int c = 0; c < 4; ++c)
                    {
                        float top = row0[x0 * 4 + c] + (row0[x1 * 4 + c] - row0[x0 * 4 + c]) * fx;
                        float bottom = row1[x0 * 4 + c] + (row1[x1 * 4 + c] - row1[x0 * 4 + c]) * fx;
                        // The cast truncates, so adding 0.5 rounds the non-negative result to
                        // nearest.
                        pDst[c] = (byte)(top + (bottom - top) * fy + 0.5f);
                    }
                }
            }
        }
    }
}
