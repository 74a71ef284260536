/*
 * Holds the drawing pieces of an image preview. Static styles and a gamma holder sit beside a
 * luminance accumulator and the preview panel itself. In the panel, setBitmap copies each frame
 * into a private 352x352 buffer under a lock. OnPaint draws that buffer centred and fitted to the
 * client area under the same lock. setOverlayRect stores an overlay rectangle as fractions of the
 * drawn image.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace IXVAVIO
{
    /// <summary>
    /// Process-wide drawing resources: the pens, brushes and font are created once when the class
    /// is first used and are shared by every caller.
    /// </summary>
    class Styles
    {
        public static int    kViewResolution  = 256;

        public static Color  kBorderColor     = Color.Red;
        public static Color  kBarColor        = Color.DarkSlateGray;
        public static Color  kDebugColor      = Color.Blue;

        public static Pen    kBorderPen       = new Pen(kBorderColor);
        public static Pen    kBarPen          = new Pen(kBarColor);
        public static Pen    kDebugPen        = new Pen(kDebugColor);

        public static Color  kFillColor       = Color.WhiteSmoke;
		public static Brush	 kFillBrush       = new SolidBrush(kFillColor);

        public static float    kAxisLabelFontSize = 8;
        public static Font   kAxisLabelFont   = new Font("Arial", kAxisLabelFontSize);

        public static Color  kAxisLabelColor  = Color.Red;
        public static Brush  kAxisLabelBrush  = new SolidBrush(kAxisLabelColor);

        public static Pen    kAxisMarkerPen   = new Pen(kBorderColor);

        /// <summary>
        /// Dashed four units on and four off, measured in pen widths.
        /// </summary>
        public static Pen    kRangeBarPen          =
                                                    new Pen(kBorderColor)
                                                    {
                                                        DashPattern = new float[] { 4, 4 }
                                                    };

        public static Pen    kRangeBarPenSelected  =
                                                    new Pen(Color.DarkRed);

        public static int    kLinePickThreshold = 8;

        public static double chartHeightScale = 0.9;
    }

    public class GammaContainer
    {
        public GammaContainer(float gammaValue)
        {
            _gammaValue = gammaValue;

            // A negative gamma is replaced by 1.0, so a stored negative value can only come from
            // update.
            if (_gammaValue < 0.0f)
            {
                _gammaValue = 1.0f;
            }
        }

        /// <summary>
        /// Returns -1 for null or for any object that is not a GammaContainer, so callers can pass
        /// any object and treat -1 as no gamma.
        /// </summary>
        public static float getValue(object pObj)
        {
            if (pObj != null)
            {
                var pGammaContainer = pObj as GammaContainer;

                return
                    (pGammaContainer != null)
                    ? pGammaContainer._gammaValue
                    : -1.0f
                    ;
            }
            else
            {
                return -1.0f;
            }
        }

        /// <summary>
        /// Ignores null or other types, and stores the value as given, without the constructor's
        /// negative check.
        /// </summary>
        public static void update(float gammaValue, object pObj)
        {
            if (pObj != null)
            {
                var pGammaContainer = pObj as GammaContainer;
                if (pGammaContainer != null)
                {
                    pGammaContainer._gammaValue = gammaValue;
                }
            }
        }

        public float _gammaValue;
    }

    public class ImageAverageStats
    {
        private double          _minAvgValue;
        private double          _maxAvgValue;
        private double          _sumAvgLuminance;
        private ulong           _numOfAvgSamples;
        /// <summary>
        /// resetStats only bumps _resetSignal. The thread calling updateAverageStats sees that it
        /// differs from _resetSignalRef and clears the sums itself, so only that thread writes the
        /// accumulators.
        /// </summary>
        private long            _resetSignal;
		private long			_resetSignalRef;


        public
        ImageAverageStats()
        {
            // Starting the minimum at int.MaxValue and the maximum at int.MinValue makes the first
            // sample both minimum and maximum.
            _minAvgValue = int.MaxValue;
            _maxAvgValue = int.MinValue;
            _sumAvgLuminance = 0.0;
            _numOfAvgSamples = 0;
            _resetSignal = 0;
			_resetSignalRef = 0;
        }

        public void
        updateAverageStats(Bitmap bmp)
        {
			// Compares the shared counter with the last value seen, so several resetStats calls
			// between two updates cause a single reset.
			if (Interlocked.Read(ref _resetSignal) != _resetSignalRef) {
				_resetSignalRef = Interlocked.Read(ref _resetSignal);
				_minAvgValue = int.MaxValue;
				_maxAvgValue = int.MinValue;
				_sumAvgLuminance = 0.0;
				_numOfAvgSamples = 0;
			}

			var avgLum = Colors.computeAverageLuminance(bmp);

			_sumAvgLuminance = _sumAvgLuminance + avgLum;
			_numOfAvgSamples = _numOfAvgSamples + 1;
			_minAvgValue = Math.Min(avgLum, _minAvgValue);
			_maxAvgValue = Math.Max(avgLum, _maxAvgValue);
        }

        public bool
        isComputed()
        {
            return (_numOfAvgSamples != 0);
        }

        public override string
        ToString()
        {
            if (_numOfAvgSamples != 0)
            {
                // Formats as mean, min and max with two decimals; for example, samples 10, 20 and
                // 30 give "20.00; 10.00; 30.00".
                return (_sumAvgLuminance / _numOfAvgSamples).ToString("F2")
                        + "; "
                        + _minAvgValue.ToString("F2")
                        + "; "
                        + _maxAvgValue.ToString("F2");
            }
            else
            {
                return "0.00; 0.00; 0.00";
            }
        }

        public void resetStats() {
            Interlocked.Increment(ref _resetSignal);
        }
    }

    public class ImagePreviewPanel : Panel
    {
        /// <summary>
        /// Lock object shared by OnPaint, setBitmap and setOverlayRect, guarding _bitmap, _rect and
        /// the overlay fractions.
        /// </summary>
        private string      _mutex;
        private Bitmap      _bitmap;
        private Pen         _penOvRect;
        private Pen         _penFrame;
        /// <summary>
        /// Area of _bitmap that holds the current frame after downscaling; the rest of the 352x352
        /// buffer is not drawn.
        /// </summary>
        private Rectangle   _rect;
        private Rectangle   _drawRect;
        /// <summary>
        /// Overlay position and size as fractions of the drawn image, each kept within 0 to 1 by
        /// setOverlayRect.
        /// </summary>
        private double      _ovRectX;
        private double      _ovRectY;
        private double      _ovRectWidth;
        private double      _ovRectHeight;
        private Color       _ovRectColor;
        /// <summary>
        /// Volatile so that setBitmap, clear and the Empty setter can change it without the lock
        /// and OnPaint still sees the new value.
        /// </summary>
        private volatile    bool _bEmpty;


		public
        ImagePreviewPanel(Color ovRectColor, Color decorFrameColor)
        {
            _bitmap = null;
            _ovRectX = 0;
            _ovRectY = 0;
            _ovRectWidth = 0;
            _ovRectHeight = 0;
            _bEmpty = true;

            // If anything throws before constructed is set, the finally block disposes the base
            // Panel so a half-built control is released.
            bool constructed = false;
            try
            {
                _mutex = "ImagePreviewPanel mutex";

                _ovRectColor = ovRectColor;
                _penOvRect = new Pen(_ovRectColor);

                _penFrame = new Pen(decorFrameColor);

                SetStyle(
                        ControlStyles.UserPaint |
                        ControlStyles.AllPaintingInWmPaint |
                        ControlStyles.DoubleBuffer,
                        true);  // affects OnPaint()
                constructed = true;
            }
            finally
            {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }

		public
        ImagePreviewPanel()
        {
            _bitmap = null;
            _ovRectX = 0;
            _ovRectY = 0;
            _ovRectWidth = 0;
            _ovRectHeight = 0;
            _bEmpty = true;

            bool constructed = false;
            try
            {
                _mutex = "ImagePreviewPanel mutex";

                var ovRectColor = Color.Yellow;
                _ovRectColor = ovRectColor;
                _penOvRect = new Pen(_ovRectColor);

                var decorFrameColor = Color.DarkGray;
                _penFrame = new Pen(decorFrameColor);

                SetStyle(
                        ControlStyles.UserPaint |
                        ControlStyles.AllPaintingInWmPaint |
                        ControlStyles.DoubleBuffer,
                        true);  // affects OnPaint()
                constructed = true;
            }
            finally
            {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }


        protected override void
        OnPaint(PaintEventArgs e)
        {
            Monitor.Enter(_mutex);

            try
            {
                if ((!_bEmpty) && _bitmap != null)
                {
                    var wndRect = ClientRectangle;

                    // Keeps four pixels of margin on each side, eight in total per dimension.
                    var wndWidth = wndRect.Width - 0x8;
                    var wndHeight = wndRect.Height - 0x8;
                    int wWidth = 0;
                    int wHeight = 0;
                    // For example, a 400x300 client area leaves 392x292; a 352x198 frame fits
                    // unchanged and is centred at X = (400-352)/2 = 24, Y = (300-198)/2 = 51.
                    fitByPreservingAspect(_rect.Width, _rect.Height, wndWidth, wndHeight, out wWidth, out wHeight);

                    if (wWidth > 0 && wHeight > 0)
                    {
                        _drawRect.X = ((wndRect.Width - wWidth) / 2);
                        _drawRect.Y = ((wndRect.Height - wHeight) / 2);
                        _drawRect.Width = wWidth;
                        _drawRect.Height = wHeight;

                        var pGraphics = e.Graphics;

                        pGraphics.DrawImage(_bitmap, _drawRect, _rect, GraphicsUnit.Pixel);

                        double numFloatWidth = wWidth;
                        double numFloatHeight = wHeight;

                        Rectangle overlayDrawRect = new Rectangle();
                        // The fractions scale by the drawn size, so on a 352-pixel-wide image an
                        // _ovRectX of 0.25 places the overlay 88 pixels right of the image's left
                        // edge.
                        overlayDrawRect.X = _drawRect.X + (int)(_ovRectX * numFloatWidth);
                        overlayDrawRect.Y = _drawRect.Y + (int)(_ovRectY * numFloatHeight);
                        overlayDrawRect.Width = (int)(_ovRectWidth * numFloatWidth);
                        overlayDrawRect.Height = (int)(_ovRectHeight * numFloatHeight);

                        // A width or height truncated to zero leaves the overlay undrawn.
                        if (!overlayDrawRect.IsEmpty)
                        {
                            pGraphics.DrawRectangle(_penOvRect, overlayDrawRect);
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public void
        setBitmap(Bitmap bitmap)
        {
            // A null bitmap only marks the panel empty; the old buffer stays allocated and is
            // simply not painted.
            if (bitmap == null)
            {
                _bEmpty = true;
            }
            else
            {
                Monitor.Enter(_mutex);

                _bEmpty = false;
                try
                {
                    // The pixels are copied into _bitmap and the argument is not kept, so the
                    // caller may reuse it after this returns.
                    downScaleBitmap(bitmap);
                }
                finally
                {
                    Monitor.Exit(_mutex);
                }
            }
        }

        public void clear()
        {
            // Marks the panel empty and repaints at once, so the last frame is no longer drawn.
            _bEmpty = true;
            invalidate();
            update();
        }

        public void invalidate()
        {
            Invalidate();
        }

        public void update()
        {
            Update();
        }

        public void
        setOverlayRect(double xs, double ys, double w, double h)
        {
            Monitor.Enter(_mutex);

            try
            {
                _ovRectX = clip(0.0, xs, 1.0);
                _ovRectY = clip(0.0, ys, 1.0);
                _ovRectWidth = clip(0.0, w, 1.0);
                _ovRectHeight = clip(0.0, h, 1.0);
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool
        Empty
        {
            get
            {
                return _bEmpty;
            }
            set
            {
                _bEmpty = value;
            }
        }

        private void
        downScaleBitmap(Bitmap input)
        {
            // The 352x352 buffer is created on first use and reused for every later frame.
            if (_bitmap == null)
            {
                _bitmap = new Bitmap(352, 352);
            }

            int w = 0;
            int h = 0;

            int iw = input.Width;
            int ih = input.Height;

            // The longer side is capped at 352 and the other scaled by the aspect ratio: 1280x720
            // becomes 352x198 and 480x640 becomes 264x352, while smaller images keep their size.
            if (iw >= ih)
            {
                w = Math.Min(iw, 352);
                h = (int)((ih * 1.0) / iw * w);
            }
            else
            {
                h = Math.Min(ih, 352);
                w = (int)((iw * 1.0) / ih * h);
            }
            _rect.X = 0;
            _rect.Y = 0;
            _rect.Width = w;
            _rect.Height = h;

            using (Graphics gOut = Graphics.FromImage(_bitmap))
            {
                gOut.DrawImage(input, 0, 0, w, h);
            }
        }

        /// <summary>
        /// Fits wOrig x hOrig inside wMax x hMax, first trying the capped full width, then the
        /// capped full height. Both outputs stay 0 for a non-positive limit or when neither try
        /// fits.
        /// </summary>
        private void
        fitByPreservingAspect(
                                    int wOrig, int hOrig,
                                    int wMax, int hMax,
                                    out int wTgt, out int hTgt)
        {
            wTgt = 0;
            hTgt = 0;

            if (wMax <= 0 || hMax <= 0)
            {
                return;
            }

            // Both ratios are taken before the sizes are capped, so the capped result keeps the
            // original shape.
            double aspectRatio = hOrig * 1.0 / wOrig;
            double aspectRatioInv = wOrig * 1.0 / hOrig;

            wOrig = Math.Min(wOrig, wMax);
            hOrig = Math.Min(hOrig, hMax);

            var hForWidth = (int)(wOrig * aspectRatio);
            var wForHeight = (int)(hOrig * aspectRatioInv);

            // For example, 352x198 in 292x192 gives height (int)(292*0.5625) = 164, which fits, so
            // 292x164. For 200x400 in 400x150 the height 400 is too tall, so the second branch
            // gives 75x150.
            if (wOrig <= wMax && hForWidth <= hMax)
            {
                wTgt = wOrig;
                hTgt = hForWidth;
            }
            else if (wForHeight <= wMax && hOrig <= hMax)
            {
                wTgt = wForHeight;
                hTgt = hOrig;
            }
        }

        /// <summary>
        /// Clamps val into the range vMin to vMax.
        /// </summary>
        private static double
        clip(double vMin, double val, double vMax)
        {
            if (val < vMin)
            {
                return vMin;
            }
            else
            if (val > vMax)
            {
                return vMax;
            }
            return val;
        }
    }
}
