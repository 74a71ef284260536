using System;
using System.Drawing.Imaging;
using System.Threading;

#region Precompiled headers
using System.Drawing;
#endregion Precompiled headers

namespace IXVAVIO
{
    /// <summary>
    /// Holds the latest DisplayList published by any thread and renders it over a frame. The list
    /// reference is swapped atomically.
    /// </summary>
    public class GridDrawItemsCache
    {
        /// <summary>
        /// Every read or write of the shared static _styles locks on this static string. This
        /// includes the whole render loop in renderCurrentGridDrawItemsTo.
        /// </summary>
        private static string _stylesMutex          = "Grid draw items styles mutex";
        private static DrawItemStyles _styles       = null;
            
        private DisplayList _drawItems;
        private Line2D _clipLine;
        private Tuple<ContactPoint, ContactPoint> _clipContacts;
        private Bitmap _bmpClone;
        private uint _numberOfUpdates;

        public GridDrawItemsCache()
        {
            Interlocked.Exchange(ref _drawItems, null);
            _clipLine               = new Line2D();
            _clipContacts           = Tuple.Create(new ContactPoint(), new ContactPoint());
            _bmpClone               = null;
            _numberOfUpdates        = 0;
        }

        /// <summary>
        /// DisplayList is read only once.
        /// !!!!!!!! 
        /// If the behavior of DisplayListItem is modified then the following must be checked, that the code works correctly:
        /// - That DisplayListItem is read only once (this is important, because the user thread (presumably writer thread) 
        ///   can pass in same instance 
        /// - To implement that behavior, DisplayListItem must have a method clone()
        /// 
        /// This method is thread-safe with other functions provided in this class.
        /// !!!!!!!! 
        /// </summary>
        /// <param name="drawItems"></param>
        public void update( DisplayList drawItems )
        {
            Thread.MemoryBarrier();

            // Exchange returns the previous list. Passing the same instance again is not counted
            // as an update.
            var oldValue                = Interlocked.Exchange(ref _drawItems, drawItems);

            Thread.MemoryBarrier();

            if ( !ReferenceEquals(oldValue, drawItems) )
                _numberOfUpdates++;
        }

        public void invalidate()
        {
            // Publishes null. This counts as an update only when a list was set.
            update(null);
        }

        /// <summary>
        /// Thread-safe call. Read only copy
        /// </summary>
        /// <returns></returns>
        public DisplayList getDrawItemsOrNull()
        {
            return _drawItems;
        }

        /// <summary>
        /// Note, that should be used strictly from GUI thread because of approach that is involved for updating a bitmap -- 
        /// grid draw lines items are rendered to the bmp which allows only one mutating call.
        /// 
        /// !!!! It draws the graphics to the bmp parameter in place and returns that bitmap.
        /// Caller has to treat the returned opened object as input + output
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap renderCurrentGridDrawItemsTo( Bitmap bmp )
        {
            // The list is read once, because another thread may replace _drawItems while rendering
            // runs.
            var drawItems           = _drawItems;
            if ( DisplayList.hasCommands(drawItems) )
            {
                var pixelFormat     = bmp.PixelFormat;
                // _bmpClone is reused and reallocated only when the size or pixel format changes.
                // On this path the returned bitmap is that cached clone, which the next call
                // overwrites, so it must not be kept across calls.
                if ( AbstractCameraControll.NeedToReallocBitmap(_bmpClone, bmp.Width, bmp.Height, pixelFormat) ) {
                    _bmpClone       = new Bitmap(bmp.Width, bmp.Height, pixelFormat);
                }
                // The frame is copied first so the items draw over it while bmp itself stays
                // unchanged.
                PixelFormatConverter.copy(bmp, _bmpClone);

                using ( var guard   = new GraphicsDeleteGuard(Graphics.FromImage(_bmpClone)) ) {
                    // The lock spans the loop because updateDrawStylesColor changes the shared pen
                    // in place.
                    lock ( _stylesMutex ) {
                        var commands    = drawItems.getDrawCommands();
                        var sz          = commands.Count;
                        for ( int i=0; i < sz; i++ ) {
                            commands[i].render( _bmpClone, _styles, guard.getGraphics() );
                        }
                    }
                    // The Graphics is disposed before the bitmap is returned. The later Dispose
                    // from using finds nothing left and does nothing.
                    guard.release();

                    return _bmpClone;
                }
            }
            else {
                // With no commands the input bitmap comes back as is, not as a copy.
                return bmp;
            }
        }

        /// <summary>
        /// Allocate bitmap to be of expected size before this call -- this method will just draw the lines.
        /// This will not use the caching logic -- employed by other member functions in this class.
        /// - This is useful, when there is a need to draw additional items.
        /// </summary>
        /// <returns></returns>
        public Bitmap renderCurrentGridDrawItemsToWithoutCaching( DrawItemStyles styles, Bitmap bmp )
        {
            // Draws straight onto bmp with the caller's styles and takes no lock. Returns bmp
            // unchanged when there are no commands or bmp is null.
            var drawItems               = _drawItems;
            if ( DisplayList.hasCommands(drawItems) && null != bmp ) {
                using ( var guard       = new GraphicsDeleteGuard(Graphics.FromImage(bmp)) ) {
                    var commands        = drawItems.getDrawCommands();
                    var sz              = commands.Count;
                    for ( int i=0; i < sz; i++ ) {
                        commands[i].render( bmp, styles, guard.getGraphics() );
                    }
                    guard.release();

                    return bmp;
                }
            }
            else {
                return bmp;
            }
        }

        public Line2D      getCacheClipLine()                   { return _clipLine; }
        public Tuple<ContactPoint, ContactPoint> getCachedClipContacts() { return _clipContacts; }
        public uint        getNumberOfUpdates()                 { return _numberOfUpdates; }

        public static DrawItemStyles getDrawStyles()
        {
            lock ( _stylesMutex ) {
                // Returns a clone so callers cannot change the shared styles. Throws
                // NullReferenceException if neither createDefaultStyles nor setDrawStyles has run
                // yet.
                return _styles.clone();
            }
        }

        public static void setDrawStyles( DrawItemStyles styles )
        {
            // The clone is made outside the lock to keep the lock short. Later changes to the
            // caller's object do not reach the shared copy.
            var stylesClone             = styles.clone();
            lock ( _stylesMutex ) {
                _styles                 = stylesClone;
            }
        }

        public static void updateDrawStylesColor( Color color )
        {
            lock ( _stylesMutex ) {
                // The pen is changed in place, while the text brush is replaced by a new one.
                _styles.PenLines.Color  = color;
                _styles.TxtBrush        = new SolidBrush(color);
            }
        }

        public static void createDefaultStyles()
        {
            var styleColor          = Color.White;
            var styles              = new DrawItemStyles( new Pen(Color.White), 
                                                          new SolidBrush(styleColor), 
                                                          new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel) );
            lock ( _stylesMutex ) {
                _styles             = styles;
            }
        }
    }

    public class Colors
    {
        /// <summary>
        /// The weights sum to 1.0, so white maps to 255. Example: pure red (255, 0, 0) gives 76.5,
        /// truncated to 76.
        /// </summary>
        public static double[] kColChannelsToGrayDouble = new double[] { 0.30, 0.59, 0.11 };

        /// <summary>
        /// Converts a color to an 8-bit gray value, clamped to [0, 255].
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static byte colorToGray8( Color color ) {
            return (byte) Math.Max( Math.Min( (uint)( color.R * 0.30 + color.G * 0.59 + color.B * 0.11 ), 
                                        255), 0);
        }

        /// <summary>
        /// Average gray level of a bitmap (weights of colorToGray8), in [0, 255].
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static unsafe double computeAverageLuminance( Bitmap bmp ) {
            // Requesting Format32bppArgb gives bytes in B, G, R, A order per pixel, hence p[2] is
            // red and p[0] is blue. Alpha is ignored. Rows start Stride bytes apart.
            var data                    = bmp.LockBits( new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );
            double sum                  = 0;
            try {
                for ( int y=0; y < data.Height; y++ ) {
                    byte* p             = (byte*)data.Scan0 + y * data.Stride;
                    for ( int x=0; x < data.Width; x++, p += 4 )
                        sum            += p[2] * kColChannelsToGrayDouble[0] + p[1] * kColChannelsToGrayDouble[1] + p[0] * kColChannelsToGrayDouble[2];
                }
            }
            finally {
                bmp.UnlockBits(data);
            }
            return sum / ( (double)data.Width * data.Height );
        }

        /// <summary>
        /// derived from colorToGray8
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static ushort colorToGray12( Color color ) {
            // Scaled from the 8-bit gray, so there are only 256 distinct values. Example: gray 128
            // gives 128/255*4095 = 2055.5, truncated to 2055.
            return (ushort) Math.Max( Math.Min( (uint)( (double)colorToGray8(color) / (double)255 * (double)4095 ), 
                                        4095), 0);
        }

        /// <summary>
        /// derived from colorToGray8
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static ushort colorToGrayByBits( Color color, int numOfBits ) {
            // numOfBits is clamped to [8, 16]. For example, 12 gives 4095, 4 gives 255 and 20
            // gives 65535.
            var _255 = ( 1 << Math.Max( Math.Min( numOfBits, 16 ), 8 ) ) - 1;
            return (ushort) Math.Max( Math.Min( (uint)( (double)colorToGray8(color) / 255.0 * (double)_255 ), 
                                        _255), 0);
        }

        /// <summary>
        /// Red channel weight of the gray conversion, precalculated as a fixed-point value for the given scale
        /// (for example 255 at 8-bit depth), so that the per-pixel computation does not multiply and divide over floating point.
        /// 
        /// The factors are
        /// one * kColChannelsToGrayDouble[0]
        /// one * kColChannelsToGrayDouble[1]
        /// one * kColChannelsToGrayDouble[2]
        ///                  
        /// where kColChannelsToGrayDouble holds the weights used by colorToGray8.
        /// </summary>
        /// <param name="one">fixed-point scale</param>
        /// <returns></returns>
        public static uint getRedToGrayFactorFixedPoint( uint one ) {
            // Each factor truncates, so the three may sum to less than one. Example: one = 256
            // gives 76, 151 and 28, which sum to 255.
            return (uint) (one * 0.30);
        }

        public static uint getGreenToGrayFactorFixedPoint( uint one ) {
            return (uint) (one * 0.59);
        }

        public static uint getBlueToGrayFactorFixedPoint( uint one ) {
            return (uint) (one * 0.11);
        }
    }

    /// <summary>
    /// Class can be used for allocating/deallocating Graphics resource (which is an unmanaged resource)
    /// </summary>
    public class GraphicsDeleteGuard : IDisposable
    {
        private Graphics _pGraphics;

        public GraphicsDeleteGuard( Graphics g )
        {
            _pGraphics               = g;
        }

        /// <summary>
        /// It's the caller responsibility to make sure Graphics contruction is successful, for example Graphics.FromImage(bmp)
        /// </summary>
        /// <param name="g"></param>
        /// <returns>the new graphics handle attached to this instance</returns>
        public Graphics reset( Graphics g ) {
            // The Graphics held so far is disposed before g is adopted.
            var pGraphics           = _pGraphics;
            if ( null != pGraphics ) {
                pGraphics.Dispose();
            }

            _pGraphics              = g;

            return g;
        }

        public Graphics getGraphics() { return _pGraphics; }

        public void release()
        {
            var pGraphics           = _pGraphics;
            if ( null != pGraphics ) {
                pGraphics.Dispose();
                _pGraphics          = null;
            }
        }

        protected virtual void Dispose( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
        {
            if ( disposing ) {
                release();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
    }
 
    /// <summary>
    /// The state goes from kInactive to kReSizing after setClickOriginAndBeginResizing, then to
    /// kSet after fixTheRegionInPlace. Only kReSizing lets the dragged corner move.
    /// </summary>
    public class SelectableRegion
    {
        public enum State { kInactive, kReSizing, kSet };

        private State _state;
        private PointF _clickPoint;
        private PointF _draggablePoint;
        private bool _bSupressActivation;

        public void setClickOriginAndBeginResizing( PointF clickPoint )
        {
            _state                      = State.kReSizing;
            _clickPoint                 = clickPoint;
            _draggablePoint             = clickPoint;
        }

        public void updateDraggablePoint( PointF point )
        {
            if ( State.kReSizing == _state )
                _draggablePoint         = point;
        }

        /// <summary>
        /// Finish being activated. Region is fixed in place.
        /// </summary>
        public void fixTheRegionInPlace()
        {
            // Sets kSet from any state, including kInactive.
            _state                      = State.kSet;
        }

        public PointF getClickPoint()       { return _clickPoint; }
        public PointF getDraggablePoint()   { return _draggablePoint; }

        public Point getClickOriginInt()    { return toIntPoint( ref _clickPoint ); }

        public bool isShouldRenderRegion()  { return State.kInactive != _state; }
        public bool isReSizing()            { return State.kReSizing == _state; }
        public bool isRegionFixedInPlace()  { return State.kSet == _state; }

        public void deActivate()
        {
            _state                      = State.kInactive;
        }

        /// <summary>
        /// Turns two opposite corners into a rectangle with its top-left origin and a positive
        /// size. Example: origin (10, 20) and corner (4, 5) give Rectangle(4, 5, 6, 15).
        /// </summary>
        public Rectangle getRectangle( ref Point ptOrigin, ref Point ptCorner )
        {
            var x                       = ptOrigin.X; 
            var y                       = ptOrigin.Y;
            var x2                      = ptCorner.X; 
            var y2                      = ptCorner.Y;

            var width                   = Math.Abs(x - x2);
            var height                  = Math.Abs(y - y2);

            if ( x2 >= x ) {
                 if ( y >= y2 )
                    return new Rectangle(x, y2, width, height);
                else {
                    return new Rectangle(x, y, width, height);
                }
            }
            else {
                if ( y >= y2 ) {
                    return new Rectangle(x2, y2, width, height);
                }
            }

            if ( x>=x2 && y2>=y ) {
                return new Rectangle(x2, y, width, height);
            }
            else if ( x2>=x && y >= y2 ) { 
                return new Rectangle(x, y2, width, height);
            }

            return new Rectangle();
        }

        public Rectangle getSelectedImageRegion()
        {
            var origin                  = toIntPoint( ref _clickPoint );
            var corner                  = toIntPoint( ref _draggablePoint );
            return getRectangle( ref origin, ref corner );
        }

        public void suppressNextActivation()
        {
            _bSupressActivation         = true;
        }

        /// <summary>
        /// Reads and clears the flag, so it returns true once per suppressNextActivation.
        /// </summary>
        public bool wasSuppressActivation() 
        {
            if ( _bSupressActivation ) {
                _bSupressActivation     = false;
                return true;
            }

            return false;
        }

        public override String ToString()
        {
            return _state.ToString() + ": (" + _clickPoint.X + ", " + _clickPoint.Y + ") - (" + _draggablePoint.X + ", " + _draggablePoint.Y + ")";
        }

        public int getRegionWidth() { 
            double cx                   = _clickPoint.X;
            // The float difference is truncated toward zero, so 3.9 pixels gives 3.
            return (int) (double) System.Math.Abs((float) (cx - _draggablePoint.X)); 
        }

        public int getRegionHeight() { 
            double cy                   = _clickPoint.Y;
            return (int) (double) System.Math.Abs((float) (cy - _draggablePoint.Y)); 
        }

        public bool isEmpty() { return getRegionWidth() == 0 && getRegionHeight() == 0; }
        /// <summary>
        /// True when either side is at most 1 pixel, whereas isEmpty needs both sides to be 0.
        /// </summary>
        public bool isSmallRegion() { return getRegionWidth() <= 1 || getRegionHeight() <= 1; }

        private Point toIntPoint( ref PointF point ) {
            // Uses Floor, not a cast, so -0.5 becomes -1 rather than 0.
            var pt                      = new Point( (int) Math.Floor( point.X ), (int) Math.Floor( point.Y ) );
            return pt;
        }
    }

    /// <summary>
    /// incrementFrameCounter can be called from any thread. computeFps reads the counter with
    /// Interlocked.Read so the 64-bit value is never torn.
    /// </summary>
    public class FpsCounter
    {
        private String  _label;
        private Double[] _fpsHistory;

        private DateTime _lastUpdated;
        private Double _currentFps;
        private Double _avgFps;

        private long _frameCounter;
        private long _frameCounterPrev;
        private Int32 _idxHistory;
        private bool _bCounting;

        public FpsCounter( Int32 historyLen )
        {
            _label                      = String.Empty;
            // historyLen must be at least 1. The history starts as zeros.
            _fpsHistory                 = new Double[historyLen];
            var sz                      = _fpsHistory.Length;
            var history                 = _fpsHistory;

            var now                     = DateTime.Now;
            _lastUpdated                = now;
            _currentFps                 = 0;
            _avgFps                     = 0;
            _frameCounter               = 0;
            _frameCounterPrev           = 0;
            _idxHistory                 = 0;
            _bCounting                  = false;

            for ( int i=0; i < sz; i++ ) {
                history[i]              = 0;
            }
        }

        public long incrementFrameCounter()
        {
            return Interlocked.Increment(ref _frameCounter);
        }
        
        public Double computeFps()
        {
            var now                     = DateTime.Now;
            var updatedAs               = now;
            var frameCounter            = Interlocked.Read( ref _frameCounter );

            // The first call only starts timing and returns 0.
            if ( _bCounting ) {
                var elapsed             = now - _lastUpdated;
                var fps                 = ( frameCounter - _frameCounterPrev ) / elapsed.TotalSeconds;
                _currentFps             = fps;
                _fpsHistory[_idxHistory]= fps;

                var history             = _fpsHistory;
                var sz                  = history.Length;
                _idxHistory             = ( _idxHistory + 1 ) % sz;

                Double originalSumOfFPS = 0;
                for ( int i=0; i < sz; i++ ) {
                    originalSumOfFPS    = history[i] + originalSumOfFPS;
                }

                // The average covers all slots, including the initial zeros. Example: with
                // historyLen 10, a first rate of 30 gives an average of 3 until the history fills.
                _avgFps                 = originalSumOfFPS / sz;
                _lastUpdated            = updatedAs;
                _frameCounterPrev       = frameCounter;

                return _avgFps;
            }
            else {
                _bCounting              = true;
                _lastUpdated            = updatedAs;
                _frameCounterPrev       = frameCounter;
                return 0;
            }
        }

        public Double getAverageFps()
        {
            return _avgFps;
        }

        public String getFpsWithLabel( Double fps )
        {
            // Shows one decimal with the current culture's separator, so 29.97 shows as 30.0.
            return _label + fps.ToString("0.0");
        }

        public void setLabel( String label )
        {
            if ( null != label ) {
                _label                  = label;
            }
            else {
                _label                  = String.Empty;
            }
        }

        public override String ToString()
        {
            return _label + _avgFps.ToString("0.0");
        }
    }
}
