/*
 * Draws a time stamp in the top-left corner of a frame, either onto a GDI+ Bitmap through a
 * TextItem or into 8- or 16-bit grey raw bitmaps by blitting a cached TextBitmap. The setters swap
 * the styles and the format string with Interlocked. Each render call reads the styles into a
 * local once, so a whole call works with one set of styles. Null styles turn rendering off, and
 * the render methods then return the image untouched. The grey paths place the text at a fixed
 * 4-pixel offset and crop the blit to the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;

namespace IXVAVIO
{
    public class TimeStampsRenderer
    {
        private TextItem _textItem;
        /// <summary>
        /// Created on the first grey render and reused by every later one.
        /// </summary>
        private TextBitmap _textCache; // owner
        private DrawItemStyles _styles;
        private String _timeStampFormat;

        public TimeStampsRenderer(string timeStampFormat)
        {
            _textItem = new TextItem();
            _textCache = null;
            _styles = createDefaultStyles();
            _timeStampFormat = timeStampFormat;
        }

        public TimeStampsRenderer()
        {
            _textItem = new TextItem();
            _textCache = null;
            _styles = createDefaultStyles();
            _timeStampFormat = "yyyyMMdd-HHmmssfff";
        }

        public void setTimeStampFormat(string timeStampFormat)
        {
            // Swapped with Interlocked, so a render running on another thread picks up the new
            // format on its next call.
            Interlocked.Exchange(ref _timeStampFormat, timeStampFormat);
        }

        public void updateStyles(DrawItemStyles styles)
        {
            DrawItemStyles newStyle = null; // indicates time strings disabled
            if (styles != null)
            {
                // The renderer stores a clone of the argument, not the caller's instance.
                newStyle = styles.clone();
            }
            Thread.MemoryBarrier();
            Interlocked.Exchange(ref _styles, newStyle);
        }

        public DrawItemStyles getStyles()
        {
            return _styles;
        }

        public string getTimeStampFormat()
        {
            return _timeStampFormat;
        }

        public Bitmap renderTo(DateTime time, Bitmap bmp)
        {
            GraphicsDeleteGuard outerGuard = null;
            CompositionModeSwitcher pModeGuard = null;
            // Read once, so a concurrent updateStyles(null) cannot switch rendering off halfway
            // through this call.
            var localTextStyles = _styles;
            if (localTextStyles == null)
            {
                return bmp;
            }
            string timeString = time.ToString(_timeStampFormat);
            SizeF nctValueScaleFactors = _textItem.getImgMaxCoordF(bmp);

            // The 4-pixel offset is turned into normalized coordinates; e.g. with factors of 639 x
            // 479 the base position is (4/639, 4/479), about (0.00626, 0.00835).
            PointF nctBasePos = new PointF((float)(4.0 / nctValueScaleFactors.Width), (float)(4.0 / nctValueScaleFactors.Height));
            var gc = new GraphicsDeleteGuard(Graphics.FromImage(bmp));
            try
            {
                outerGuard = gc;
                // SourceOver blends the text onto the existing pixels; the switcher is disposed in
                // the inner finally, before the Graphics guard in the outer one.
                var compModeSwitcher = new CompositionModeSwitcher(CompositingMode.SourceOver, outerGuard.getGraphics());
                try
                {
                    pModeGuard = compModeSwitcher;
                    _textItem.updateTextAndTopCorner(timeString, nctBasePos, localTextStyles, outerGuard.getGraphics());
                    _textItem.render(bmp, localTextStyles, outerGuard.getGraphics());
                }
                finally
                {
                    pModeGuard.Dispose();
                }
            }
            finally
            {
                outerGuard.Dispose();
            }
            return bmp;
        }

        unsafe public void renderToGray8(DateTime time, BitmapDesc* bmp)
        {
            var localTextStyles = _styles;
            if (localTextStyles != null)
            {
                const int lPadding = 4;
                const int topPadding = 4;

                Point pos = new Point(lPadding, topPadding);
                // A bitmap too small to contain the start point at (4, 4) gets no text.
                if (Module1.IsPointInsideBitmap(pos, bmp))
                {
                    string timeString = time.ToString(_timeStampFormat);
                    // The overlay is taken from the single cached TextBitmap rather than built
                    // anew for each call.
                    TextBitmap textOverlay = getCachedTextOverlay(timeString, localTextStyles);

                    Size bmpSize = BmpHelpers.getBmpMaxCoords(bmp);

                    // Crops the overlay to the part that fits between pos and the bitmap's maximum
                    // coordinates; a width or height of zero or less means nothing is visible, and
                    // the blit is skipped.
                    var croppedSize = textOverlay.getBlitRegionSize(pos, bmpSize);
                    if (croppedSize.Width > 0 && croppedSize.Height > 0)
                    {
                        Blitter.blitUint8(textOverlay, pos, croppedSize, bmp);
                    }
                }
            }
        }

        unsafe public void renderToGray16(DateTime time, int bitsPerPixel, BitmapDesc* bmp)
        {
            var localTextStyles = _styles;
            if (localTextStyles != null)
            {
                const int lPadding = 4;
                const int topPadding = 4;

                Point pos = new Point(lPadding, topPadding);
                if (Module1.IsPointInsideBitmap(pos, bmp))
                {
                    string timeString = time.ToString(_timeStampFormat);
                    TextBitmap textOverlay = getCachedTextOverlay(timeString, localTextStyles);

                    Size bmpSize = BmpHelpers.getBmpMaxCoords(bmp);

                    var croppedSize = textOverlay.getBlitRegionSize(pos, bmpSize);
                    if (croppedSize.Width > 0 && croppedSize.Height > 0)
                    {
                        // Same steps as the 8-bit path; the only difference is that bitsPerPixel
                        // is passed through to the 16-bit blitter.
                        Blitter.blitUint16N(textOverlay, pos, croppedSize, bitsPerPixel, bmp);
                    }
                }
            }
        }

        /// <summary>
        /// White pen and brush with a 12-pixel generic sans-serif font; the new pen, brush and font
        /// are handed to the DrawItemStyles.
        /// </summary>
        public static DrawItemStyles createDefaultStyles()
        {
            Color textColor = Color.White;
            Pen gridPen = new Pen(Color.White);
            Brush textBrush = new SolidBrush(textColor);
            Font theFont = new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel);
            return new DrawItemStyles(gridPen, textBrush, theFont);
        }

        private TextBitmap getCachedTextOverlay(string txt, DrawItemStyles styles)
        {
            // The first call creates the TextBitmap from its text and styles; every later call
            // passes the new text to getNewCachedText on that same instance, and the field keeps
            // the instance.
            TextBitmap bmpCache = _textCache;
            if (bmpCache == null)
            {
                bmpCache = new TextBitmap(txt, styles);
            }
            _textCache = bmpCache;  // keep as owner, in case of realloc
            return bmpCache.getNewCachedText(txt, styles);
        }

        unsafe private Size getBlitRegion(TextBitmap overlay, Point pos, BitmapDesc* bmp)
        {
            Size bmpSize = BmpHelpers.getBmpMaxCoords(bmp);
            return overlay.getBlitRegionSize(pos, bmpSize);
        }
    }
}
