/*
 * Describes one slot of displayed image data: the current and previous bitmap, lock state, display
 * counter, bit depth, video source, analysis markers and a capture timestamp. Most members are
 * plain stored values that callers set and read. Markers are copied into an instance the slot
 * owns, and a separate flag decides whether they are reported. The timestamp is read and written
 * through Interlocked, so it can be shared across threads without tearing.
 */
using System.Drawing;

namespace IXVAVIO
{
    //Specifies the image in RAM buffer
    public class DispBufImg
    {
        /// <summary>
        /// NotLocked is the initial state. bLocked is a separate field that this class does not
        /// keep in step with LockState.
        /// </summary>
        public enum LockType { Read, Write, NotLocked };

        private long    _timestampTicks;
        private int     _id; //should be index in array of capture data buffers
        private bool    _bLocked;
        private Bitmap  _bmp;
        private Bitmap  _prevBmp;
        private LockType    _lockType;
        private int     _dispCntr;
        /// <summary>
        /// Starts at SoftwareLUT.kDefaultBitsPerChannel and changes only through BitsPerChannel.
        /// </summary>
        private int     _bitsPerColChannel;
        /// <summary>
        /// Created once in the constructor and never replaced. Later marker data is copied into it,
        /// so the reference stays the same.
        /// </summary>
        private AnalysisMarkers _markers;
        /// <summary>
        /// Invalidating only clears this flag and leaves the stored coordinates in _markers.
        /// </summary>
        private bool    _bMarkersValid;//_markers potentially hold valid data

        private IVideoBuffer.Src _source;

        /// <summary>
        /// Builds an empty slot with the given id. It has no bitmaps, is not locked, and its
        /// markers are not valid.
        /// </summary>
        public DispBufImg(int myId)
        {
            _timestampTicks = 0;
            _id = myId;
            _bLocked = false;
            _bmp = null;//elements are empty
            _prevBmp = null;//elements are empty
            _lockType = LockType.NotLocked;
            _dispCntr = 0;
            _bitsPerColChannel = SoftwareLUT.kDefaultBitsPerChannel;
            _markers = new AnalysisMarkers();
            _bMarkersValid = false;
            _source = IVideoBuffer.Src.Camera; //default source
        }
        /// <summary>
        /// Same initial state as the other constructor, but with id 0.
        /// </summary>
        public DispBufImg()
        {
            _timestampTicks = 0;
            _id = 0;
            _bLocked = false;
            _bmp = null;//elements are empty
            _prevBmp = null;//elements are empty
            _lockType = LockType.NotLocked;
            _dispCntr = 0;
            _bitsPerColChannel = SoftwareLUT.kDefaultBitsPerChannel;
            _markers = new AnalysisMarkers();
            _bMarkersValid = false;
            _source = IVideoBuffer.Src.Camera; //default source
        }

        public bool bLocked
        {
            get { return _bLocked; }
            set { _bLocked = value; }
        }
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public Bitmap Bmp
        {
            get { return _bmp; }
            set
            {
				this._bmp = value;
            }
        }
        public Bitmap PrevBmp
        {
            get { return _prevBmp; }
            set { _prevBmp = value; }
        }
        public LockType LockState
        {
            get { return _lockType; }
            set { _lockType = value; }
        }
        public string LockTypeString
        {
            get
            {
                switch (_lockType)
                {
                    case LockType.Read: return "Read";
                    case LockType.Write: return "Write";
                    case LockType.NotLocked: return "Not locked";
                    default: return "Unknown";
                }
            }
        }
        public int DisplayedCounter
        {
            get { return _dispCntr; }
            set { _dispCntr = value; }
        }
        public int BitsPerChannel
        {
            get { return _bitsPerColChannel; }
            set { _bitsPerColChannel = value; }
        }
        public int Width
        {
            // Width and Height fall back to 0 while no bitmap is assigned.
            get { return (_bmp != null) ? _bmp.Width : 0; }
        }
        public int Height
        {
            get { return (_bmp != null) ? _bmp.Height : 0; }
        }
        public bool HasAnalysisMarkers
        {
            get { return _bMarkersValid && _markers != null; }
        }
        public IVideoBuffer.Src Source
        {
            get { return _source; }
            set { _source = value; }
        }
        public override string ToString()
        {
            return "Slot id=" + _id;
        }
        public AnalysisMarkers getAnalysisMarkers()
        {
            // Returns the slot's own instance rather than a copy, so a caller that edits it
            // changes this slot's markers. Returns null after invalidation.
            return (_bMarkersValid == false) ? null : _markers;
        }
        public void setAnalysisMarkers(AnalysisMarkers other)
        {
            // A null argument is ignored. It does not invalidate the current markers.
            if (other != null)
            {
                _markers.copy(other);
                _bMarkersValid = true;
            }
        }
        public void invalidateAnalysisMarkers()
        {
            _bMarkersValid = false;
        }
        public void setTimestampTicks(long ticks)
        {
            // A 64-bit field can tear on a plain write in a 32-bit process. The atomic exchange
            // prevents that.
            System.Threading.Interlocked.Exchange(ref _timestampTicks, ticks);
        }
        public long getTimestampTicks()
        {
            //Returns the value of a 64-bit field as an atomic operation.
            return System.Threading.Interlocked.Read(ref _timestampTicks);
        }
    }
} //end namespace
