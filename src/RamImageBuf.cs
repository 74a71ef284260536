/*
 * Holds captured video frames in RAM as RamImageBufElem entries in an ArrayList and plays them
 * back through the IVideoBuffer frame-iterator interface. Each store method first asks
 * isInsertOfNewImagesAllowed. getNextFreeBuffer then either appends a new element (in
 * single-buffer mode, or in ring mode while below the limits) or reuses the oldest slot at
 * _ringStartIdx, and the caller copies the pixels into that element's RawImage. Memory use and
 * frame count grow only when an element is appended. The buffered-time percentage is cached in
 * _bufferingTimeUsagePercents, where -1 means no time limit is set. Playback iterators count
 * positions from the oldest frame, and getTranslatedRingBufIdx maps them onto list indices.
 * Counters and limits go through Interlocked, while the list and the ring index are used without
 * locking.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
namespace IXVAVIO
{
public partial class RamImageBuf : IVideoBuffer
    {
        /// <summary>
        /// Return codes of the store methods: 1 when the frame was stored, 0 when it was refused.
        /// </summary>
        public static int kAccepted = 1;
        public static int kRejected = 0;

        private GridDrawItemsCache _gridDrawItemsCache;
        private DrawItemStyles     _gridRenderStyles;
        private TextBitmapsCache   _txtBitmapsCache;

        /// <summary>
        /// List of RamImageBufElem. Once ring mode starts reusing slots, list order is no longer
        /// time order, and _ringStartIdx says where the oldest frame sits.
        /// </summary>
        private ArrayList _buffer;
        private int       _ringStartIdx;    // index of oldest image in circular buffer
        private int       _numOfImages;
        /// <summary>
        /// Bytes charged for the appended elements: pixel data plus _ramBufElemByteSize plus 48 per
        /// element. Reusing a ring slot does not change it; only clear() resets it.
        /// </summary>
        private long      _memUsage;
        private long      _memLimit;
        private long      _totPhysicalMem;
        private long      _totPhysicalMemAvail;
        private DateTime  _startTime;
        /// <summary>
        /// Stays true until the first store call passes the admission check; that call's timestamp
        /// becomes _startTime.
        /// </summary>
        private bool      _bFirstFrame;
        private bool      _bRenderGridAndGuideLines;
        /// <summary>
        /// Share of available physical memory that decideMemLimit turns into _memLimit.
        /// </summary>
        private double    _memLimitFactor;
        private AnalysisMarkers _markers;

        private BufferingMode _mode;
        /// <summary>
        /// Per-element overhead estimate added to _memUsage, fixed in the constructor.
        /// </summary>
        private int _ramBufElemByteSize;
        private ValueType _bufferingTimeLimit;
        /// <summary>
        /// Cached percentage of the time limit in use; -1 while _bufferingTimeLimit is null.
        /// </summary>
        private double _bufferingTimeUsagePercents;

        public unsafe RamImageBuf()
         : base(null, IVideoBuffer.Src.Ram)
        {
            _gridDrawItemsCache = null;
            _gridRenderStyles = GridDrawItemsCache.getDrawStyles();
            _txtBitmapsCache = new TextBitmapsCache();
            _buffer = new ArrayList(256);
            _ringStartIdx = 0;
            _numOfImages = 0;
            _memUsage = 0L;
            _memLimit = 0L;
            _totPhysicalMem = 0L;
            _totPhysicalMemAvail = 0L;
            DateTime now = DateTime.Now;
            _startTime = now;
            _bFirstFrame = true;
            _bRenderGridAndGuideLines = false;
            _memLimitFactor = 0.7;
            _markers = new AnalysisMarkers();
            _mode = BufferingMode.SingleBuffer;
            _bufferingTimeLimit = null;
            _bufferingTimeUsagePercents = -1.0;
            int num = default(int);

            // flag turns true only after the memory limit is decided. If anything in the try
            // throws, the finally disposes the base part before the exception leaves the
            // constructor.
            bool flag = false;
            try
            {
                // sizeof(DateTime) is 8, so the overhead is 8 + 16 = 24 bytes. With the extra 48
                // added in updateMemCountersForNewImg, each element costs 72 bytes beyond its
                // pixel data.
                uint num2 = (uint)sizeof(DateTime);
                ulong num3 = 16uL;
                num = (int)(num2 + num3);
                _ramBufElemByteSize = num;
                // decideMemLimit reads _memLimitFactor, which still holds its default of 0.7 at
                // this point.
                _memLimit = decideMemLimit();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public unsafe int storeGray12(DateTime myTime, byte* pImg, int xRes, int yRes)
        {
            // A full single buffer or a null pointer refuses the frame before any state changes,
            // so _startTime stays as it was.
            if (!isInsertOfNewImagesAllowed() || pImg == null)
            {
                return kRejected;
            }
            if (_bFirstFrame)
            {
                _startTime = myTime;
                _bFirstFrame = false;
            }
            // Stored as GRAY16 with BitsPerChannel 12; the packed 12-bit source is widened into
            // 16-bit words by the converter.
            RamImageBufElem nextFreeBuffer = getNextFreeBuffer(myTime, RawImage.RawImageFormat.GRAY16, xRes, yRes, false);
            if (nextFreeBuffer != null)
            {
                nextFreeBuffer.BitsPerChannel = 12;
                nextFreeBuffer.Image->getDataSize();
                ushort* ptr = nextFreeBuffer.Image->getDataUint16();
                PixelFormatConverter.uint12ToUint16(pImg, ptr, xRes, yRes);
                return kAccepted;
            }
            return kRejected;
        }

        public unsafe int storeGray8(DateTime myTime, byte* pImg, int xRes, int yRes)
        {
            if (!isInsertOfNewImagesAllowed() || pImg == null)
            {
                return kRejected;
            }
            if (_bFirstFrame)
            {
                _startTime = myTime;
                _bFirstFrame = false;
            }
            RamImageBufElem nextFreeBuffer = getNextFreeBuffer(myTime, RawImage.RawImageFormat.GRAY8, xRes, yRes, false);
            if (nextFreeBuffer != null)
            {
                nextFreeBuffer.BitsPerChannel = 8;
                // Copies xRes*yRes bytes, so a 640x480 frame is 307200 bytes. The source must be
                // tightly packed. Buffer.MemoryCopy throws ArgumentOutOfRangeException when the
                // byte count exceeds the destination size given as the third argument.
                Buffer.MemoryCopy(pImg, nextFreeBuffer.Image->getData(), nextFreeBuffer.Image->getDataSize(), (long)xRes * yRes);
                return kAccepted;
            }
            return kRejected;
        }

        public unsafe int storeGray16(DateTime myTime, ushort* pImg, int xRes, int yRes, int bits, bool bBigEndian)
        {
            if (!isInsertOfNewImagesAllowed() || pImg == null)
            {
                return kRejected;
            }
            if (_bFirstFrame)
            {
                _startTime = myTime;
                _bFirstFrame = false;
            }
            // The caller's byte order is passed to the RawImage, and the significant bit count
            // goes into BitsPerChannel.
            RamImageBufElem nextFreeBuffer = getNextFreeBuffer(myTime, RawImage.RawImageFormat.GRAY16, xRes, yRes, bBigEndian);
            if (nextFreeBuffer != null)
            {
                nextFreeBuffer.BitsPerChannel = bits;
                // Two bytes per pixel: a 1280x1024 frame copies 2,621,440 bytes from a tightly
                // packed source.
                Buffer.MemoryCopy(pImg, nextFreeBuffer.Image->getData(), nextFreeBuffer.Image->getDataSize(), (long)xRes * yRes * 2);
                return kAccepted;
            }
            return kRejected;
        }

        // 64/48 bpp bitmaps (gray in every channel) are kept as GRAY16, 24 bpp as RGB8, others (8, 16, 32 bpp) as RGBA8
        public unsafe int storeBmp(DateTime myTime, Bitmap bmp, int bits)
        {
            if (!isInsertOfNewImagesAllowed() || bmp == null)
            {
                return kRejected;
            }
            if (_bFirstFrame)
            {
                _startTime = myTime;
                _bFirstFrame = false;
            }
            // Bytes per pixel from the GDI+ format: 8 bpp gives 1, 24 bpp gives 3, 32 bpp gives 4,
            // 48 bpp gives 6 and 64 bpp gives 8.
            int pxlBytes = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            // Only 48 and 64 bpp exceed 4 bytes, which selects the GRAY16 path.
            bool bHighBit = pxlBytes > 4;
            RawImage.RawImageFormat fmt = bHighBit ? RawImage.RawImageFormat.GRAY16 : (pxlBytes == 3 ? RawImage.RawImageFormat.RGB8 : RawImage.RawImageFormat.RGBA8);
            RamImageBufElem nextFreeBuffer = getNextFreeBuffer(myTime, fmt, bmp.Width, bmp.Height, false);
            if (nextFreeBuffer != null)
            {
                // Colour targets always hold 8 bits per channel. Only the high-bit path keeps the
                // caller's bit count.
                nextFreeBuffer.BitsPerChannel = bHighBit ? bits : 8;
                RawImage* pImg = nextFreeBuffer.Image;
                // A using statement with a null resource is legal and skips Dispose. Only the
                // temporary 32 bpp copy is disposed, never the caller's bmp.
                using (Bitmap bmp32 = (pxlBytes < 3) ? new Bitmap(bmp) : null) // 8/16 bpp are read as 32 bpp
                using (BitmapReadLock bmpLock = new BitmapReadLock(bmp32 ?? bmp))
                {
                    BitmapData data = bmpLock.getLockProperties();
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        // Source rows are addressed through Stride because GDI+ pads each row to a
                        // multiple of 4 bytes. The destination uses the RawImage's own stride.
                        byte* pSrc = (byte*)data.Scan0 + y * data.Stride;
                        byte* pDst = pImg->getData() + y * pImg->getStride();
                        if (bHighBit)
                        {
                            // Takes the first 16-bit word of each pixel. For 48 bpp, pixel x
                            // starts at byte 6*x, and bytes 6*x and 6*x+1 become the gray value.
                            for (int x = 0; x < bmp.Width; x++)
                                ((ushort*)pDst)[x] = *(ushort*)(pSrc + x * pxlBytes);
                        }
                        else
                        {
                            // Copies one destination stride of bytes per row.
                            Buffer.MemoryCopy(pSrc, pDst, pImg->getStride(), pImg->getStride());
                        }
                    }
                }
                return kAccepted;
            }
            return kRejected;
        }

        public unsafe void clear()
        {
            int num = 0;
            ArrayList buffer = _buffer;
            if (buffer != null)
            {
                int count = buffer.Count;
                // Each element drops its image and grid items before the list is emptied.
                if (0 < count)
                {
                    RamImageBufElem ramImageBufElem;
                    do
                    {
                        ramImageBufElem = (RamImageBufElem)_buffer[num];
                        if (ramImageBufElem != null)
                        {
                            ramImageBufElem.Image = null;
                            ramImageBufElem.GridDrawItems = null;
                        }
                        num++;
                    }
                    while (num < _buffer.Count);
                }

                _buffer.Clear();
                _buffer.TrimToSize(); // don't keep big arrays
            }
            _numOfImages = 0;
            _ringStartIdx = 0;
            Interlocked.Exchange(ref _memUsage, 0L);
            // With a time limit set this gives 0, since nothing is buffered; without one it gives
            // -1.
            resetBufferingTimeUsagePercents();
            // The next accepted frame becomes the new start time.
            _bFirstFrame = true;
            // The cache link is dropped too, so connectToGridItemsCache must be called again
            // before new frames get grid items.
            _gridDrawItemsCache = null;
        }

        public bool reConfigure(BufferingMode mode)
        {
            // The mode can change only on a buffer that has never held a frame since construction
            // or the last clear(). After even one stored frame this returns false until clear()
            // runs.
            if (_numOfImages == 0 && _bFirstFrame && _buffer.Count == 0)
            {
                _mode = mode;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isRamBufferFull()
        {
            // Ring mode never reports full, because it overwrites its oldest slot instead of
            // refusing.
            if (_mode != BufferingMode.SingleBuffer)
            {
                return false;
            }
            if (!isMaxBufferingTimeLimitReached() && !isMaxMemoryLimitReached())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares every pair in oldest-first order and reports the first pair by lower index,
        /// then higher. For example, timestamps A, B, A give (0, 2). Both outputs stay -1 when no
        /// pair matches. A match also raises a modal message box before returning.
        /// </summary>
        public bool findFirstFramesWithDuplicateTimestamp(ref int frameIt1, ref int frameIt2)
        {
            frameIt1 = -1;
            frameIt2 = -1;
            int numOfImages = _numOfImages;
            // Fewer than two frames cannot hold a duplicate.
            if (numOfImages <= 1)
            {
                return false;
            }
            for (int i = 0; i < _numOfImages; i++)
            {
                int num = getTranslatedRingBufIdx(i);
                DateTime value = ((RamImageBufElem)_buffer[num]).TimeStamp;
                for (int num2 = i + 1; num2 < _numOfImages; num2++)
                {
                    int translatedRingBufIdx2 = getTranslatedRingBufIdx(num2);
                    DateTime value2 = ((RamImageBufElem)_buffer[translatedRingBufIdx2]).TimeStamp;
                    if (value.Equals(value2))
                    {
                        frameIt1 = i;
                        frameIt2 = num2;
                        int num3 = i;
                        int num4 = num2;
                        DateTime dateTime = value;
                        // Times are shown down to milliseconds with the fff specifier.
                        MessageBox.Show("Error: Duplicate timestamps in RAM!\r\nFrame index 1: " + num3 + ", t=" + dateTime.ToString("yyyyMMdd-HHmmssfff") + "\r\n" + "Frame index 2: " + num4 + ", t=" + value2.ToString("yyyyMMdd-HHmmssfff") + "\r\n");
                        return true;
                    }
                }
            }
            return false;
        }

        public void connectToGridItemsCache(GridDrawItemsCache cache)
        {
            // Frames stored from now on take the cache's current draw items; frames already stored
            // keep theirs.
            _gridDrawItemsCache = cache;
        }

        public override void setGridRenderStyles(DrawItemStyles styles)
        {
            _gridRenderStyles = styles;
            // Cached text bitmaps were drawn with the old styles, so they are dropped.
            _txtBitmapsCache.invalidateCache();
        }

        public override void setRenderGridAndGuideLines(bool bRender)
        {
            _bRenderGridAndGuideLines = bRender;
        }

        public override int getNumOfFrames()
        {
            return _numOfImages;
        }

        public override int getFirstFrameIterator()
        {
            return 0;
        }

        public override int getLastFrameIterator()
        {
            // On an empty buffer this returns 0, the same as the first iterator, and loadFrame
            // then returns null.
            int num = _numOfImages - 1;
            int num2 = (num < 0) ? 0 : num;
            num = num2;
            return num;
        }

        public override int nextFrame(int iterator)
        {
            iterator++;
            // Wraps past the end: with 5 frames, iterator 4 becomes 0.
            int result = (iterator >= _numOfImages) ? 0 : iterator;
            iterator = result;
            return iterator;
        }

        public override int prevFrame(int iterator)
        {
            iterator--;
            if (iterator < 0)
            {
                // Wraps before the start: with 5 frames, iterator 0 becomes 4. An empty buffer
                // gives 0.
                iterator = _numOfImages - 1;
                int num = (iterator < 0) ? 0 : iterator;
                iterator = num;
            }
            return iterator;
        }

        public override Bitmap getFirstFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            iterator = 0;
            Bitmap bmp2 = loadFrame(0, bmp, info);
            // The loaded frame goes through the base class's _swLookupImpl.map;
            // getOriginalUnadjustedFrame skips this step.
            return _swLookupImpl.map(bmp2, info);
        }

        public override Bitmap getLastFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            int lastFrameIterator = getLastFrameIterator();
            iterator = lastFrameIterator;
            Bitmap bmp2 = loadFrame(lastFrameIterator, bmp, info);
            return _swLookupImpl.map(bmp2, info);
        }

        public override Bitmap getNextFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            int num = nextFrame(iterator);
            iterator = num;
            Bitmap bmp2 = loadFrame(num, bmp, info);
            return _swLookupImpl.map(bmp2, info);
        }

        public override Bitmap getPrevFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            int num = prevFrame(iterator);
            iterator = num;
            Bitmap bmp2 = loadFrame(num, bmp, info);
            return _swLookupImpl.map(bmp2, info);
        }

        public override Bitmap getFrame(int iterator, Bitmap bmp, ImageInfo info)
        {
            Bitmap bmp2 = loadFrame(iterator, bmp, info);
            return _swLookupImpl.map(bmp2, info);
        }

        public override Bitmap getOriginalUnadjustedFrame(int iterator, Bitmap bmp, ImageInfo info)
        {
            return loadFrame(iterator, bmp, info);
        }

        public override bool isTimeStampsKnownForAllFiles()
        {
            return true;
        }

        public override bool getTimeStamp(int iterator, ref DateTime timestamp)
        {
            ArrayList buffer = _buffer;
            if (buffer == null || buffer.Count == 0)
            {
                return false;
            }
            int count = _buffer.Count;
            // The position is translated to a list index, then checked against the list count
            // rather than _numOfImages.
            iterator = getTranslatedRingBufIdx(iterator);
            if (iterator >= 0 && iterator < count)
            {
                RamImageBufElem ramImageBufElem = (RamImageBufElem)_buffer[iterator];
                timestamp = ramImageBufElem.TimeStamp;
                return true;
            }
            return false;
        }

        public override string getBufferImagesUri()
        {
            // Fixed pseudo-location used in place of a folder path for RAM frames.
            return "RAM:\\";
        }

        public long MemLimit
        {
            get
            {
                return Interlocked.Read(ref _memLimit);
            }
            set
            {
                Interlocked.Exchange(ref _memLimit, value);
                // Setting a memory limit drops any time limit, so the cached percentage becomes -1
                // and BufferFullness falls back to memory.
                _bufferingTimeLimit = null;
                resetBufferingTimeUsagePercents();
            }
        }
        public long MemUsage
        {
            get
            {
                return Interlocked.Read(ref _memUsage);
            }
        }
        public double BufferFullness
        {
            get
            {
                // CompareExchange with the same value as comparand and replacement works as an
                // atomic read of the double. A cached time percentage takes priority and is not
                // capped at 100.
                double num = Interlocked.CompareExchange(ref _bufferingTimeUsagePercents, -1.0, -1.0);
                if (num != -1.0)
                {
                    return num;
                }
                if (Interlocked.Read(ref _memLimit) > 0L)
                {
                    if (isMaxMemoryLimitReached())
                    {
                        return 100.0;
                    }
                    double num2 = Interlocked.Read(ref _memUsage);
                    double num3 = Interlocked.Read(ref _memLimit);
                    // For example, 300 MB used of a 1200 MB limit gives 25.0. A limit of 0 or less
                    // skips this and reports 0.
                    double num4 = num2 / num3 * 100.0;
                    if (num4 > 100.0)
                    {
                        num4 = 100.0;
                    }
                    return num4;
                }
                return 0.0;
            }
        }

        public long TotPhysicalMem
        {
            get
            {
                return Interlocked.Read(ref _totPhysicalMem);
            }
        }

        public long PhysicalMemAvail
        {
            get
            {
                return Interlocked.Read(ref _totPhysicalMemAvail);
            }
        }

        public int NumOfFrames
        {
            get
            {
                return _numOfImages;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return getBufferedEndTime();
            }
        }

        public TimeSpan BufferedTimeSpan
        {
            get
            {
                DateTime bufferedEndTime = getBufferedEndTime();
                // In ring mode _startTime follows the oldest slot, so this spans only what is
                // still held.
                return bufferedEndTime - _startTime;
            }
        }

        public ValueType BufferingTimeLimit
        {
            get
            {
                return _bufferingTimeLimit;
            }
            set
            {
                _bufferingTimeLimit = value;
                // A new limit is applied at once: 15 s buffered against a limit of 60 gives 25.
                // Null switches back to -1.
                if (value != null)
                {
                    updateCachedBufferingTimeUsagePercents();
                }
                else
                {
                    resetBufferingTimeUsagePercents();
                }
            }
        }
        public double MaxMemLimitAllocFactor
        {
            get
            {
                return _memLimitFactor;
            }
            set
            {
                // Values above 1.0 are ignored without notice. The factor only matters in
                // decideMemLimit.
                if (value <= 1.0)
                {
                    _memLimitFactor = value;
                }
            }
        }

        public BufferingMode Mode
        {
            get
            {
                return _mode;
            }
        }

        public bool IsRingBuffer
        {
            get
            {
                return _mode == BufferingMode.RingBuffer;
            }
        }

        // The statistics shown by the RAM buffer statistics box: frames held, memory used of its limit, time span held
        public override string ToString()
        {
            // Shifting by 20 gives whole MiB, truncated: 1,572,864,000 bytes show as 1500.
            return "Frames: " + NumOfFrames + " (" + BufferFullness.ToString("F1") + "% full), memory: " + (MemUsage >> 20) + " of " + (MemLimit >> 20) + " MB"
                 + Environment.NewLine + "First: " + StartTime.ToString("HH:mm:ss.fff") + ", last: " + EndTime.ToString("HH:mm:ss.fff") + Environment.NewLine;
        }
        /// <summary>
        /// SingleBuffer fills until a limit is reached and then refuses frames; RingBuffer then
        /// overwrites its oldest frame.
        /// </summary>
        public enum BufferingMode
        {
            SingleBuffer,
            RingBuffer
        }
        // The frame at the iterator (oldest first) into bmp (re-allocated when it does not fit); grid and guide lines
        // are burnt into the stored frame first when the export asks for them
        private unsafe Bitmap loadFrame(int iterator, Bitmap bmp, ImageInfo info)
        {
            // Returns null for positions outside 0.._numOfImages-1 and after Dispose has nulled
            // the list.
            if (_buffer == null || iterator < 0 || iterator >= _numOfImages)
            {
                return null;
            }
            RamImageBufElem elem = (RamImageBufElem)_buffer[getTranslatedRingBufIdx(iterator)];
            if (_bRenderGridAndGuideLines)
            {
                elem.renderGridDrawItemsToSelf(_gridRenderStyles, _txtBitmapsCache);
            }
            bmp = PixelFormatConverter.rawImageToBmp(elem.Image, bmp);
            if (info != null)
            {
                RawImage.RawImageFormat fmt = elem.Image->getFormat();
                info.Name = null;       // files are named by their timestamps
                info.TimeStamp = elem.TimeStamp;
                info.BitsPerChannel = elem.BitsPerChannel;
                info.bGrayscale = (fmt == RawImage.RawImageFormat.GRAY8 || fmt == RawImage.RawImageFormat.GRAY16);
                // Markers cached for an earlier frame no longer apply to this one.
                info.invalidateAnalysisMarkers();
            }
            return bmp;
        }

        private bool isReAllocNeeded(Bitmap bmp, PixelFormat pxlFormat, int xRes, int yRes)
        {
            // Delegates to the camera class's check with the arguments reordered.
            return AbstractCameraControll.NeedToReallocBitmap(bmp, xRes, yRes, pxlFormat);
        }

        private bool isMaxMemoryLimitReached()
        {
            // With a limit of 0 this is true even on an empty buffer, so single-buffer mode then
            // refuses every frame.
            return Interlocked.Read(ref _memUsage) >= Interlocked.Read(ref _memLimit);
        }

        private bool isMaxBufferingTimeLimitReached()
        {
            // The -1 used when no time limit is set never reaches 100, so this returns false then.
            return Interlocked.CompareExchange(ref _bufferingTimeUsagePercents, -1.0, -1.0) >= 100.0;
        }

        private bool isInsertOfNewImagesAllowed()
        {
            // Ring mode always accepts, because getNextFreeBuffer can overwrite.
            if (_mode != BufferingMode.SingleBuffer)
            {
                return true;
            }
            return !isRamBufferFull();
        }

        private unsafe RamImageBufElem getNextFreeBuffer(DateTime time, RawImage.RawImageFormat fmt, int xRes, int yRes, [MarshalAs(UnmanagedType.U1)] bool bBigEndian)
        {
            BufferingMode mode = _mode;
            if (mode != BufferingMode.SingleBuffer)
            {
                if (mode == BufferingMode.RingBuffer)
                {
                    // Below both limits, the ring grows like a single buffer.
                    if (!isMaxBufferingTimeLimitReached() && !isMaxMemoryLimitReached())
                    {
                        RamImageBufElem ramImageBufElem = new RamImageBufElem(time, fmt, xRes, yRes, bBigEndian);
                        _buffer.Add(ramImageBufElem);
                        updateMemCountersForNewImg(ramImageBufElem.Image);
                        return storeGridDrawItems(ramImageBufElem);
                    }
                    // Once a limit is reached, the oldest slot is reused. Its pixel memory is
                    // reallocated only when the format or size differs. _memUsage and _numOfImages
                    // stay unchanged, so the ring keeps this frame count.
                    RamImageBufElem ramImageBufElem2 = (RamImageBufElem)_buffer[_ringStartIdx];
                    if (ramImageBufElem2.Image->isReAllocNeeded(fmt, xRes, yRes))
                    {
                        ramImageBufElem2.Image->allocate(fmt, xRes, yRes);
                    }
                    // For example, with 4 slots and the start at 0, slot 0 takes the new frame,
                    // the start moves to 1, and slot 1's timestamp becomes _startTime.
                    _ringStartIdx = _ringStartIdx + 1;
                    if (_ringStartIdx >= _buffer.Count)
                    {
                        _ringStartIdx = 0;
                    }
                    DateTime timeStamp = ((RamImageBufElem)_buffer[_ringStartIdx]).TimeStamp;
                    _startTime = timeStamp;
                    // The caller sets BitsPerChannel and the pixels after this returns.
                    ramImageBufElem2.Image->setBigEndian(bBigEndian);
                    ramImageBufElem2.TimeStamp = time;
                    return storeGridDrawItems(ramImageBufElem2);
                }
            }
            else
            {
                RamImageBufElem ramImageBufElem3 = new RamImageBufElem(time, fmt, xRes, yRes, bBigEndian);
                _buffer.Add(ramImageBufElem3);
                updateMemCountersForNewImg(ramImageBufElem3.Image);
                return storeGridDrawItems(ramImageBufElem3);
            }
            // A mode other than the two listed returns null, which the store methods report as
            // rejected.
            return null;
        }

        private RamImageBufElem storeGridDrawItems(RamImageBufElem buf)
        {
            GridDrawItemsCache gridDrawItemsCache = _gridDrawItemsCache;
            if (gridDrawItemsCache != null)
            {
                // The element keeps whatever the cache hands out at store time, which may be null.
                buf.GridDrawItems = gridDrawItemsCache.getDrawItemsOrNull();
            }
            else
            {
                buf.GridDrawItems = null;
            }
            return buf;
        }

        private unsafe void updateMemCountersForNewImg(RawImage* pImg)
        {
            int num = (int)pImg->getDataSize();
            // A 640x480 GRAY8 frame adds 307200 + 24 + 48 = 307272 bytes.
            Interlocked.Add(ref _memUsage, num + (long)_ramBufElemByteSize + 48);
            Interlocked.Increment(ref _numOfImages);
            // Recomputed after the count is incremented, so BufferedTimeSpan already ends at the
            // new frame.
            updateCachedBufferingTimeUsagePercents();
        }

        private int getTranslatedRingBufIdx(int iterator)
        {
            // With 5 frames, the start at 3 and iterator 4, the sum 7 becomes 2. One subtraction
            // is enough while the iterator is below _numOfImages and the start is below the count.
            int num = _ringStartIdx + iterator;
            int numOfImages = _numOfImages;
            if (num >= numOfImages)
            {
                num -= numOfImages;
            }
            return num;
        }
        private DateTime getBufferedEndTime()
        {
            if (_numOfImages == 0)
            {
                // No frames means an end equal to the start, so BufferedTimeSpan is zero.
                return _startTime;
            }
            int lastFrameIterator = getLastFrameIterator();
            int translatedRingBufIdx = getTranslatedRingBufIdx(lastFrameIterator);
            if (translatedRingBufIdx < 0)
            {
                return _startTime;
            }
            RamImageBufElem ramImageBufElem = (RamImageBufElem)_buffer[translatedRingBufIdx];
            if (ramImageBufElem == null)
            {
                return _startTime;
            }
            return ramImageBufElem.TimeStamp;
        }

        // A share of the available physical memory
        private unsafe long decideMemLimit()
        {
            MEMORYSTATUSEX memStatus = new MEMORYSTATUSEX();
            // GlobalMemoryStatusEx requires dwLength set to the structure size before the call.
            memStatus.dwLength = (uint)sizeof(MEMORYSTATUSEX);
            Module1.GlobalMemoryStatusEx(&memStatus);
            Interlocked.Exchange(ref _totPhysicalMem, (long)memStatus.ullTotalPhys);
            Interlocked.Exchange(ref _totPhysicalMemAvail, (long)memStatus.ullAvailPhys);
            // For example, 8 GB available times the default 0.7 gives a limit of about 5.6 GB.
            // Total and available memory are also kept for the properties.
            return (long)(memStatus.ullAvailPhys * _memLimitFactor);
        }

        // The buffered time span in percents of the time limit (seconds)
        private void updateCachedBufferingTimeUsagePercents()
        {
            ValueType limit = _bufferingTimeLimit;
            if (limit != null)
            {
                double limitSeconds = Convert.ToDouble(limit);
                // For example, 30 s buffered against a limit of 120 gives 25.
                Interlocked.Exchange(ref _bufferingTimeUsagePercents, BufferedTimeSpan.TotalSeconds / limitSeconds * 100.0);
            }
        }

        private void resetBufferingTimeUsagePercents()
        {
            if (_bufferingTimeLimit != null)
            {
                Interlocked.Exchange(ref _bufferingTimeUsagePercents, 0.0);
            }
            else
            {
                Interlocked.Exchange(ref _bufferingTimeUsagePercents, -1.0);
            }
        }

        private double getCachedBufferingTimeUsagePercents()
        {
            // Atomic read of the double; the replacement value equals the comparand, so nothing is
            // written.
            return Interlocked.CompareExchange(ref _bufferingTimeUsagePercents, -1.0, -1.0);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths empty and null the list. The finally passes the same disposing flag to
            // the base even if clear() throws.
            if (disposing)
            {
                try
                {
                    clear();
                    _buffer = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    clear();
                    _buffer = null;
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
