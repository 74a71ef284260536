/*
 * Draws text once into a reusable ARGB bitmap and hands that bitmap out for copying, alongside
 * helpers that lock a bitmap's pixels. TextBitmap measures text with
 * Module1.MeasureTextWithPadding, enlarges its bitmap when the text does not fit, and redraws only
 * when the text changes or invalidate was called. getBlitRegionSize then clips the text size to a
 * target image. BitmapLock locks the whole bitmap in its own pixel format when constructed and
 * unlocks it on Dispose, and each subclass fixes the read, write or read-write mode.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class TextBitmap
    {
        /// <summary>
        /// Color.FromArgb(0) is black with alpha 0, so this brush paints nothing visible.
        /// </summary>
        private static readonly Brush kBlackBrush = new SolidBrush(Color.FromArgb(0));
        private static readonly Brush kRedBrush   = new SolidBrush(Color.Red);
        private static readonly Brush kDefaultTxtBrush = new SolidBrush(Color.Blue);
        private static readonly Font kDefaultFont = new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel);

        /// <summary>
        /// Replaced by a bitmap of exactly the text size whenever the text is wider or taller than
        /// it, so its size can differ from the text size. Use getTextDimensions for the text size.
        /// </summary>
        private Bitmap _bmpCache;
        private string _txt;
        private Size _txtSize;
        /// <summary>
        /// Set by invalidate so that the next call redraws even unchanged text.
        /// </summary>
        private bool _bInvalidated;

        /// <summary>
        /// Each constructor starts with a 32×24 bitmap and the flag set, so the first call draws
        /// unless the text is null.
        /// </summary>
        public TextBitmap(string txt, DrawItemStyles styles)
        {
            _bmpCache = new Bitmap(32, 24, PixelFormat.Format32bppArgb);
            _txt = null;
            _txtSize = new Size(0, 0);
            _bInvalidated = true;

            getNewCachedText(txt, styles.TxtFont, styles.TxtBrush);
        }

        public TextBitmap(string txt, Font font, Brush brush)
        {
            _bmpCache = new Bitmap(32, 24, PixelFormat.Format32bppArgb);
            _txt = null;
            _txtSize = new Size(0, 0);
            _bInvalidated = true;

            getNewCachedText(txt, font, brush);
        }

        public TextBitmap(string txt)
        {
            _bmpCache = new Bitmap(32, 24, PixelFormat.Format32bppArgb);
            _txt = null;
            _txtSize = new Size(0, 0);
            _bInvalidated = true;

            getNewCachedText(txt, kDefaultFont, kDefaultTxtBrush);
        }

        public TextBitmap getNewCachedText(string txt, DrawItemStyles styles)
        {
            return getNewCachedText(txt, styles.TxtFont, styles.TxtBrush);
        }

        public TextBitmap getNewCachedText(string txt, Font font, Brush brush)
        {
            Graphics g;

            // Null text leaves the bitmap and the stored size as they were.
            if (txt == null)
                return this;

            if (_txt != null && _txt.Equals(txt) && _bInvalidated == false)
                return this;

            _txt = txt;
            _bInvalidated = false;

            using (GraphicsDeleteGuard graphicsDeleteGuard = new GraphicsDeleteGuard(Graphics.FromImage(_bmpCache)))
            {
                g = graphicsDeleteGuard.getGraphics();
                SizeF txtSz = Module1.MeasureTextWithPadding(txt, font, g);
                // Four pixels of margin are added to each dimension around the rounded-up measured
                // size.
                _txtSize.Width = (int)Math.Ceiling(txtSz.Width) + 4;
                _txtSize.Height = (int)Math.Ceiling(txtSz.Height) + 4;
                int bmpWidth = _txtSize.Width;
                int bmpHeight = _txtSize.Height;

                if (bmpWidth > _bmpCache.Width || bmpHeight > _bmpCache.Height)
                {
                    Bitmap tmpBmp = new Bitmap(bmpWidth, bmpHeight, PixelFormat.Format32bppArgb);
                    _bmpCache = tmpBmp;
                    // The guard switches to a Graphics for the new bitmap, so drawing goes there.
                    g = graphicsDeleteGuard.reset(Graphics.FromImage(tmpBmp));
                }

                Color colTransparent = Color.FromArgb(0);
                // The whole bitmap is cleared to transparent, then the text is drawn at a fixed
                // offset of (-3, 2).
                g.Clear(colTransparent);
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                PointF pt = new PointF(-3, 2);
                g.DrawString(txt, font, brush, pt);
            }
            
            return this;
        }

        public Bitmap getCachedTextBitmap()
        {
            return _bmpCache;
        }

        public Size getTextDimensions()
        {
            return _txtSize;
        }

        /// <summary>
        /// Clips the text size so that a copy placed at the target position stays within the
        /// target's inclusive maximum coordinates. For example, width 40 at x 90 with max x 99
        /// gives 10.
        /// </summary>
        public Size getBlitRegionSize(Point ptTgtPos, Size tgtImgMaxCoords)
        {
            if (_txtSize.IsEmpty)  //_txtSize is set in getNewCachedText()
                return _txtSize;

            int xWidthToCopy = clipDimension(_txtSize.Width, ptTgtPos.X, tgtImgMaxCoords.Width + 1);
            int yHeightToCopy = clipDimension(_txtSize.Height, ptTgtPos.Y, tgtImgMaxCoords.Height + 1);

            return new Size(xWidthToCopy, yHeightToCopy);
        }

        public void invalidate()
        {
            _bInvalidated = true;
        }

        private int clipDimension(int dimension, int tgtCoord, int tgtDimMaxValue)
        {
            if (dimension <= 0)
                return 0;

            int overhang = dimension - tgtDimMaxValue + tgtCoord;
            if (overhang < 0)
                return dimension;
            else
                return Math.Max((dimension - overhang), 0);
        }
    }//end class TextBitmap
    /// <summary>
    /// The bitmap stays locked until Dispose runs, since no finalizer unlocks it.
    /// </summary>
    public class BitmapLock : IDisposable
    {
        private Bitmap _bmp;
        private BitmapData _bmpData;

        public BitmapLock(Bitmap bmp, ImageLockMode lockMode)
        {
            _bmp = bmp;
            _bmpData = null;

            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            _bmpData = _bmp.LockBits(rect, lockMode, bmp.PixelFormat);
        }

        private void unlock()
        {
            if (_bmpData != null)
            {
                _bmp.UnlockBits(_bmpData);
                // Clearing both fields makes a second Dispose do nothing.
                _bmp = null;
                _bmpData = null;
            }
        }

        public bool isLocked()
        {
            return _bmpData != null;
        }

        public BitmapData getLockProperties()
        {
            return _bmpData;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                unlock();
                return;
            }
        }
    
        //Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }//end class BitmapLock
    public class BitmapReadLock : BitmapLock
    {
        public BitmapReadLock(Bitmap bmp) : base(bmp, ImageLockMode.ReadOnly)
        {
            
        }
    }//end class BitmapReadLock
    public class BitmapWriteLock : BitmapLock
    {
        public BitmapWriteLock(Bitmap bmp) : base(bmp, ImageLockMode.WriteOnly)
        {
        }
    }//end class BitmapWriteLock
    public class BitmapReadWriteLock : BitmapLock
    {
        public BitmapReadWriteLock(Bitmap bmp) : base(bmp, ImageLockMode.ReadWrite)
        {
        }
    }//end class BitmapReadWriteLock
}//end namespace
